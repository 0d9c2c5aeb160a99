using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Container class to hold the preprocessed pointcloud data in
    /// a usable array form
    /// </summary>
    public class PointCloud
    {
        /// <summary>
        /// Holds the array reference passed in; the array is not copied.
        /// </summary>
        Vector3[] points;
        public PointCloud(Vector3[] points)
        {
            this.points = points;
        }
        public Vector3[] Points { get { return points; } }

        /// <summary>
        /// Always returns zero; neither argument is used.
        /// </summary>
        public float assessGroundHeight(float sepFrac, float marginFrac)
        {

            return 0f;

            
        }
        
    }
}
