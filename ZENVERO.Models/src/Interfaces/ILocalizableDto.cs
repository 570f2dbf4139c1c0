/*
 * Contract for DTOs that carry a Name and its TranslationListDto; StatusDto and TradeDto implement
 * it.
 */
using ZENVERO.Models.Dtos;

namespace ZENVERO.Models.Interfaces
{
    public interface ILocalizableDto
    {
        string Name { get; set; }
        TranslationListDto Names { get; set; }
    }
}
