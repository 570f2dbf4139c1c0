/*
 * Lists the selectable languages. Values count up from zero in declared order, so inserting a
 * member renumbers every member after it.
 */
namespace ZENVERO.Languages.Models.Enums
{
    public enum Language
    {
        ChineseSimplified,
        ChineseTraditional,
        Czech,
        English,
        French,
        German,
        Hungarian,
        Italian,
        Japanese,
        Korean,
        Norwegian,
        Other,
        Polish,
        Portuguese,
        Russian,
        Spanish,
    }
}
