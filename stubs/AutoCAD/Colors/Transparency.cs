// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Transparency as an alpha (255 = opaque) or by layer/block.</summary>
    public struct Transparency : IEquatable<Transparency>
    {
        private readonly byte alpha;
        private readonly TransparencyMethod method;

        public Transparency(byte alpha) { this.alpha = alpha; method = TransparencyMethod.ByAlpha; }
        public Transparency(TransparencyMethod method) { alpha = 255; this.method = method; }

        public byte Alpha => alpha;
        public TransparencyMethod TransparencyMethod => method;
        public bool IsByAlpha => method == TransparencyMethod.ByAlpha;
        public bool IsByLayer => method == TransparencyMethod.ByLayer;
        public bool IsByBlock => method == TransparencyMethod.ByBlock;
        public bool Equals(Transparency o) => o.alpha == alpha && o.method == method;
        public override bool Equals(object obj) => obj is Transparency t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(alpha, method);
        public static bool operator ==(Transparency a, Transparency b) => a.Equals(b);
        public static bool operator !=(Transparency a, Transparency b) => !a.Equals(b);
    }
}
