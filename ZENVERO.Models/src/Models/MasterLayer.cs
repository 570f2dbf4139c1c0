/*
 * Master layer type with no members of its own beyond Layer; Zoning holds one of these.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class MasterLayer : Layer { }
}
