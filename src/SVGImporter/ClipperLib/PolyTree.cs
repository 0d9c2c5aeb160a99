/*
 * Declares the node and record types a polygon clipper works with. PolyTree is the root of a tree
 * of PolyNode results and keeps a flat list of every node next to the child list it inherits. The
 * small classes hold linked lists and pairs: LocalMinima and Scanbeam chain through Next, OutPt
 * links both ways through Next and Prev, and IntersectNode and Join each pair two references with
 * one IntPoint. Apart from PolyTree's clearing and lookup, none of these classes holds logic.
 */
namespace SVGImporter.ClipperLib
{
    using System.Collections.Generic;
    using Path = System.Collections.Generic.List<IntPoint>;
    using Paths = System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>;

    public class PolyTree : PolyNode
    {
        /// <summary>
        /// A flat list of every node in the tree, nested ones included, so Total can exceed the
        /// number of direct children.
        /// </summary>
        internal List<PolyNode> m_AllPolys = new List<PolyNode>();
        
        public PolyTree() {}

        ~PolyTree()
        {
            Clear();
        }

        /// <summary>
        /// Empties both the flat list and the inherited child list, leaving an empty tree that can
        /// be filled again.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_AllPolys.Count; i++)
                m_AllPolys[i] = null;
            m_AllPolys.Clear();
            m_Childs.Clear();
        }

        /// <summary>
        /// Returns null rather than throwing when the tree has no top-level children.
        /// </summary>
        public PolyNode GetFirst()
        {
            if (m_Childs.Count > 0)
                return m_Childs[0];
            else
                return null;
        }

        public int Total
        {
            get { return m_AllPolys.Count; }
        }
    }
    
    }
namespace SVGImporter.ClipperLib
{
    using System.Collections.Generic;
    using Path = System.Collections.Generic.List<IntPoint>;
    using Paths = System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>;

    public class IntersectNode
    {
        internal TEdge Edge1;
        internal TEdge Edge2;
        internal IntPoint Pt;
    }

}
namespace SVGImporter.ClipperLib
{
    using System.Collections.Generic;
    using Path = System.Collections.Generic.List<IntPoint>;
    using Paths = System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>;

    internal class LocalMinima
    {
        internal long Y;
        internal TEdge LeftBound;
        internal TEdge RightBound;
        internal LocalMinima Next;
    }
}
namespace SVGImporter.ClipperLib
{
    using System.Collections.Generic;
    using Path = System.Collections.Generic.List<IntPoint>;
    using Paths = System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>;

    internal class Scanbeam
    {
        internal long Y;
        internal Scanbeam Next;
    }
}
namespace SVGImporter.ClipperLib
{
    internal class OutPt
    {
        internal int Idx;
        internal IntPoint Pt;
        internal OutPt Next;
        internal OutPt Prev;
    }
}
namespace SVGImporter.ClipperLib
{
    internal class Join
    {
        internal OutPt OutPt1;
        internal OutPt OutPt2;
        internal IntPoint OffPt;
    }
}
