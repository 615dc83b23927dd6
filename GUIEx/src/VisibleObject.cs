using UnityEngine;

public class VisibleObject : MonoBehaviour
{
  // Allows drawing a custom bounding volume to be used instead of this object's renderer bounds.
  public bool useCustomBounds = false;

  // Custom bounds to use for this object instead of its renderer bounds.
  public Bounds customBounds;

  // VisibleObjectManager to which this object belongs.
  public VisibleObjectManager VisibleObjectManager { private get; set; }

  // True if the renderers was visible and in the camera frustum
  private bool isVisible = false;

  // Object transform.
  private Transform myTransform;

  // Last known object position.
  private Vector3 prevPosition;

  // Last known object rotation.
  private Quaternion prevRotation;

  // Object's renderer bounds.
  private Bounds objectBounds;

  // Objects points in world coordinates.
  private Vector3[] objectPoints = new Vector3[0];

  // Returns World position of the bounding box points.
  public System.Collections.Generic.IList<Vector3> Points
  {
    get
    {
      return objectPoints;
    }
  }

  // Get object position and bounding box.
  private void Start()
  {
    // The manager must be assigned before Start. Without one, the component disables itself and
    // never registers.
    if (null == VisibleObjectManager)
    {
      enabled = false;
      return;
    }

    // Starts as visible so the points track movement before the first OnBecameVisible call.
    isVisible = true;

    // Object transform position.
    myTransform = GetComponent<Transform>();
    prevPosition = myTransform.position;
    prevRotation = myTransform.rotation;

    if (!useCustomBounds)
    {  // Default is to use this object's mesh bounding volumes to be used by a VisibleObjectManager.
      MeshFilter meshFilter = GetComponent<MeshFilter>();
      // With no mesh and no custom bounds, Points stays empty and Update returns early, but the
      // object still registers with the manager.
      if (null != meshFilter && null != meshFilter.sharedMesh)
      {
        objectBounds = meshFilter.sharedMesh.bounds;
        objectPoints = new Vector3[8];

        // Calculate world coordinates of the bounding volume.
        UpdateObjectPoints();
      }
    }
    else
    {
      objectBounds = customBounds;
      objectPoints = new Vector3[8];

      // Calculate world coordinates of the bounding volume.
      UpdateObjectPoints();
    }

    // This object is renderable, register it with the visible object manager.
    VisibleObjectManager.Add(this);
  }

  // Removes this object from visible object list.
  private void OnDestroy()
  {
    if (VisibleObjectManager != null)
    {
      VisibleObjectManager.Remove(this);
    }
  }

  // Update visible object bounding volume transformation.
  private void Update()
  {
    if (!isVisible || objectPoints.Length == 0)
    {  // Abort
      return;
    }

    UpdateObjectTransform();
  }

  private void UpdateObjectTransform()
  {
    // Only position and rotation are watched, so a change of scale alone does not recompute the
    // points.
    if (prevPosition != myTransform.position || prevRotation != myTransform.rotation)
    {
      // Recompute object points.
      UpdateObjectPoints();

      prevPosition = myTransform.position;
      prevRotation = myTransform.rotation;
    }

  }

  // Recompute world coordinates of the object points.
  private void UpdateObjectPoints()
  {
    // Get object total scale.
    Vector3 objectScale = myTransform.localScale;
    for (Transform t = myTransform.parent; t != null; t = t.parent)
    {
      objectScale.x *= t.localScale.x;
      objectScale.y *= t.localScale.y;
      objectScale.z *= t.localScale.z;
    }

    // Calculate bounding box points.
    Vector3 center = objectBounds.center;
    Vector3 extents = objectBounds.extents;

    center.x *= objectScale.x;
    center.y *= objectScale.y;
    center.z *= objectScale.z;
    extents.x *= objectScale.x;
    extents.y *= objectScale.y;
    extents.z *= objectScale.z;

    // Each bit of the corner index selects the + side: bit 0 for x, bit 1 for y, bit 2 for z.
    // Example: index 5 is +x, -y, +z.
    objectPoints[0] = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);
    objectPoints[1] = new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z);
    objectPoints[2] = new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z);
    objectPoints[3] = new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z);
    objectPoints[4] = new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z);
    objectPoints[5] = new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z);
    objectPoints[6] = new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z);
    objectPoints[7] = new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z);

    // Transform local coordinates to world coords; the scale is already applied above.
    for (int i = 0; i < objectPoints.Length; ++i)
    {
      objectPoints[i] = myTransform.position + myTransform.rotation * objectPoints[i];
    } // for each point
  }

  // Mark object as visible.
  private void OnBecameVisible()
  {
    isVisible = true;
  }

  // Mark object as not visible.
  private void OnBecameInvisible()
  {
    isVisible = false;
  }

  // Debug function to draw this object's bounding volume.
  private void OnDrawGizmosSelected()
  {
    if (useCustomBounds)
    {  // Draw only the custom bounds.
      Matrix4x4 oldMatrix = Gizmos.matrix;

      Gizmos.color = Color.cyan;
      Gizmos.matrix = transform.localToWorldMatrix;
      // The matrix draws customBounds in local space. DrawWireCube takes a full size, hence twice
      // the extents.
      Gizmos.DrawWireCube(customBounds.center, 2.0f * customBounds.extents);

      Gizmos.matrix = oldMatrix;
    }
  }
}
