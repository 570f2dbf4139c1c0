/*
 * Secondary layer type; Zoning keeps a list of them.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class SecondaryLayer : Layer { }
}
