// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }

        /// <summary>Takes the definition's text and tag, placed by the block reference's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            Tag = attributeDefinition.Tag;
            TextString = attributeDefinition.TextString;
            Height = attributeDefinition.Height;
            WidthFactor = attributeDefinition.WidthFactor;
            TextStyleId = attributeDefinition.TextStyleId;
            HorizontalMode = attributeDefinition.HorizontalMode;
            VerticalMode = attributeDefinition.VerticalMode;
            Rotation = attributeDefinition.Rotation;
            Position = attributeDefinition.Position;
            Invisible = attributeDefinition.Invisible;
            SetPropertiesFrom(attributeDefinition);
            TransformBy(blockTransform);
        }
    }
}
