/*
 * Login method; explicit values keep each number fixed, with Indeterminate at -1, outside the 0 to
 * 4 range of the other modes.
 */
using System;
namespace ZENVERO.Models.Models
{
	[Serializable]
    public enum UserConnexionMode
    {
        Indeterminate = -1,
        LoginPassword = 0,
        SSOGoogle = 1,
        SSOApple = 2,
        SSOMicrosoft = 3,
        SSOClient = 4,
    }
}
