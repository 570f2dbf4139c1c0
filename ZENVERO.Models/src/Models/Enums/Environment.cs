/*
 * Three deployment targets, numbered from 0 in declaration order, so reordering them changes their
 * numbers.
 */
namespace ZENVERO.Models.Models.Enums
{
  public enum Environment
  {
    Sandbox,
    Staging,
    Production,
  }
}
