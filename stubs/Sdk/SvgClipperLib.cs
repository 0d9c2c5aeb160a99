// Stand-in for the rest of the SVG Importer's copy of the Clipper library, the parts its PolyTree.cs uses.
using System.Collections.Generic;

namespace SVGImporter.ClipperLib
{
    public struct IntPoint
    {
        public long X, Y;
        public IntPoint(long x, long y) { X = x; Y = y; }
    }

    // An edge of the clipping sweep; only referenced by type here.
    public class TEdge { }

    public class PolyNode
    {
        protected internal List<PolyNode> m_Childs = new List<PolyNode>();
    }
}
