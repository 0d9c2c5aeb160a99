/*
 * Wraps one point-cloud position with a size and a colour, so it can become a
 * ParticleSystem.Particle for drawing or be read back as a plain Vector3 through toVector3Array or
 * the implicit conversion.
 */
using UnityEngine;
using UnityEngine.UI;



public class PointCloudParticle
{

    private Vector3 startPosition;
    private Color startColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    private const float START_SZ_DEFAULT = 0.02f;
    private float startSize;

    public PointCloudParticle(Vector3 startPosition, float startSize = START_SZ_DEFAULT)
  {
    this.startPosition = startPosition;
    this.startSize = startSize;
  }

  public Color StartColor
  {
    get
    {
      return startColor;
    }
    set
    {
      startColor = value;
    }
  }

  public Vector3 StartPosition
  {
    get
    {
      return startPosition;
    }
  }

  public float x
  {
    get
    {
      return startPosition.x;
    }
  }

  /// <summary>
  /// The only writable coordinate, used to flatten a set of points onto one height.
  /// </summary>
  public float y
  {
    get
    {
      return startPosition.y;
    }
    set
    {
      startPosition.y = value;
    }
  }

  public float z
  {
    get
    {
      return startPosition.z;
    }
  }

  public ParticleSystem.Particle getPointCloudParticle()
  {
    return new ParticleSystem.Particle() {
      startSize = startSize,
      position = startPosition,
      startColor = startColor
    };
  }

  /// <summary>
  /// Copies the positions, in array order, into a new array of the same length.
  /// </summary>
  public static Vector3[] toVector3Array(PointCloudParticle[] pa)
  {
    var outPts = new Vector3[pa.Length];
    int count = 0;
    foreach(PointCloudParticle p in pa)
    {
      outPts[count] = p.startPosition;
      count++;
    }
    return outPts;
  }

  public static implicit operator Vector3 (PointCloudParticle p)
  {
    return p.StartPosition;
  }


}
