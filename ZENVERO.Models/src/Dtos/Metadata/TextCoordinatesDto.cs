/*
 * Box for placing a text label: min, max and middle on each axis, width, height and a font size,
 * all doubles.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Metadata
{
	public class TextCoordinatesDto
	{
		[JsonProperty("x_min")]
		public double XMin { get; set; }

		[JsonProperty("y_min")]
		public double YMin { get; set; }

		[JsonProperty("x_max")]
		public double XMax { get; set; }

		[JsonProperty("y_max")]
		public double YMax { get; set; }

		[JsonProperty("x_middle")]
		public double XMid { get; set; }

		[JsonProperty("y_middle")]
		public double YMid { get; set; }

		/// <summary>
		/// Width and Height are read as given; nothing here derives them from the min and max
		/// values or checks that they agree.
		/// </summary>
		[JsonProperty("width")]
		public double Width { get; set; }

		[JsonProperty("height")]
		public double Height { get; set; }

		[JsonProperty("font_size")]
		public double FontSize { get; set; }
	}
}
