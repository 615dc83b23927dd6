using UnityEngine;
using System.Collections.Generic;


public class VisibleObjectManager : MonoBehaviour
{
  private Camera mainCamera;

  // Camera used to determine the visible area.
  public Camera MainCamera
  {
    set
    {
      mainCamera = value;
      // Update does nothing until this is set.
      cameraTransform = mainCamera.GetComponent<Transform>();
    }
  }

  public float adjustHeightBounds = 1f;

  public bool useFixedSceneBounds;

  public Bounds fixedBounds;

  // Maximum distance from camera to be checked. If 0, ignore this setting.
  public float maxDistance = 300f;


  // Objects registered for visibility tests.
  private List<VisibleObject> visibleObjects;

  // Bounding box of the scene.
  private Bounds bounds;

  // Boundin box planes.
  private Plane[] boundsPlane;

  // True if bounding volumes need to be updated.
  private bool isDirty;

  // View frustum clip planes,
  private Plane[] clipPlane;

  // Vertices of the view frustum.
  private Vector3[] frustumPoints;

  private RainFXHelper.TriangleMesh triangleMesh;

  // Final bounding box for rain to fall in (but stay view relative).
  private Bounds triangleBounds;

  private Transform cameraTransform;

  private Quaternion cameraRotation;

  public Quaternion BoundRotation
  {
    get
    {
      return cameraRotation;
    }
  }

  public Bounds BoundingVolume
  {
    get
    {
      return triangleBounds;
    }
  }

  // Initialize
  void Awake()
  {
    visibleObjects = new List<VisibleObject>();

    bounds = new Bounds();
    boundsPlane = new Plane[6];

    if (!useFixedSceneBounds)
    {
      // Collect all active renderers in the scene and move them to the visible object list.
      int count = 0;
      Renderer[] renderers = (Renderer[])FindObjectsOfType(typeof(Renderer));
      for (int i = 0; i < renderers.Length; ++i)
      {
        bool addIt = true;

        // Ignore own particles.
        if (renderers[i].CompareTag("Rain"))
        {
          addIt = false;
        }

        // Ignore if there's already a visible object component.
        if (HasVisibleObjectComponent(renderers[i].transform))
        {
          // This also checks ancestors, and components added earlier in this loop count. A
          // renderer below one already handled is therefore skipped.
          addIt = false;
        }

        if (addIt)
        {
          VisibleObject vo = renderers[i].gameObject.AddComponent<VisibleObject>();
          // Set at once so the new component's Start finds a manager and registers.
          vo.VisibleObjectManager = this;

          count++;
        }
      }
    }

    isDirty = true;

    clipPlane = new Plane[6];
    frustumPoints = new Vector3[8];
    triangleMesh = new RainFXHelper.TriangleMesh();
  }

  bool HasVisibleObjectComponent(Transform tm)
  {
    while (tm != null)
    {
      if (tm.GetComponent<VisibleObject>() != null)
      {
        return true;
      }

      tm = tm.parent;
    }

    return false;
  }

  void Update()
  {
    if (null == mainCamera || null == cameraTransform)
    {
      return;
    }

    // The scene box is rebuilt only after Add or Remove, not when objects move.
    if (isDirty)
    {
      if (useFixedSceneBounds)
      {
        bounds = fixedBounds;
        // fixedBounds.extents is treated as the full size, so it is halved here. The green gizmo
        // draws it the same way.
        bounds.extents *= 0.5f;
      }
      else
      {
        // Calculate encapsulating bounding box for all visible objects.
        if (visibleObjects.Count > 0)
        {
          bounds = visibleObjects[0].renderer.bounds;
          for (int i = 1; i < visibleObjects.Count; ++i)
          {
            bounds.Encapsulate(visibleObjects[i].renderer.bounds);
          } // for each extra visible object
        }
      }

      // Get bounding planes.
      RainFXHelper.Tools.GetPlanesFromBounds(bounds, boundsPlane);

      isDirty = false;
    }

    Matrix4x4 projMatrix;

    if (maxDistance == 0.0f)
    {  // Don't calculate max distance plane.
      projMatrix = mainCamera.projectionMatrix * mainCamera.worldToCameraMatrix;
    }
    else
    {
      // maxDistance replaces the camera's far plane, so the rain volume ends there. A value of 0
      // keeps the camera's own far plane.
      Matrix4x4 projFarMatrix = Matrix4x4.Perspective(mainCamera.fieldOfView, mainCamera.aspect, mainCamera.nearClipPlane, maxDistance);
      projMatrix = projFarMatrix * mainCamera.worldToCameraMatrix;
    }


    // Get camera frustum planes.
    RainFXHelper.Tools.GetPlanesFromMatrix(projMatrix, clipPlane);

    // Get camera frustum corners.
    RainFXHelper.Tools.GetIntersectionPoints(clipPlane, frustumPoints);

    // Clear list of triangles
    triangleMesh.Reset();

    // Create triangles based on the frustum points.
    triangleMesh.AddTriangles(frustumPoints);

    // Clip every triangle against the planes
    triangleMesh.ClipTriangleMesh(boundsPlane);

    // Convert
    cameraRotation = Quaternion.Euler(0.0f, cameraTransform.eulerAngles.y, 0.0f);

    // Bounds are taken in yaw-only camera space, so the box turns with the camera's heading but
    // stays upright. BoundRotation returns that rotation.
    Quaternion invRotation = Quaternion.Inverse(cameraRotation);

    triangleMesh.CalculateBounds(invRotation, out triangleBounds);

    if (adjustHeightBounds != 0.0f)
    {  // Add a little height to avoid particles reaching the ground
      // The rotation is about Y only, so world heights apply unchanged. The box is stretched from
      // adjustHeightBounds below the scene's bottom to the same amount above its top.
      Vector3 center = triangleBounds.center;
      center.y = bounds.min.y - adjustHeightBounds;
      triangleBounds.Encapsulate(center);
      center.y = bounds.max.y + adjustHeightBounds;
      triangleBounds.Encapsulate(center);
    }

  }

  // Add the given VisibleObject to the list.
  public void Add(VisibleObject visibleObject)
  {
    visibleObjects.Add(visibleObject);
    isDirty = true;
  }

  // Remove the given VisibleObject from the list.
  public void Remove(VisibleObject visibleObject)
  {
    visibleObjects.Remove(visibleObject);
    isDirty = true;
  }

  public void DebugDraw()
  {
    Matrix4x4 oldMatrix = Gizmos.matrix;
    Color oldColor = Gizmos.color;

    Gizmos.color = Color.red;
    Gizmos.DrawWireCube(bounds.center, bounds.extents * 2.0f);

    if (triangleMesh != null)
    {
      Gizmos.color = Color.yellow;
      triangleMesh.DebugDraw();


      // This is the same yaw-only rotation as in Update, so the cyan box lines up with
      // triangleBounds.
      Quaternion boundRotation = Quaternion.Euler(0.0f, cameraTransform.eulerAngles.y, 0.0f);

      Gizmos.color = Color.cyan;
      Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, boundRotation, Vector3.one);
      Gizmos.DrawWireCube(triangleBounds.center, 2.0f * triangleBounds.extents);
    }

    Gizmos.color = oldColor;
    Gizmos.matrix = oldMatrix;
  }

  // Called when a scene object is selected in the editor.
  // Used to show fixed scene bounds if enabled.
  private void OnDrawGizmosSelected()
  {
    if (useFixedSceneBounds)
    {
      Gizmos.color = Color.green;
      Gizmos.DrawWireCube(fixedBounds.center, fixedBounds.extents);
    }
  }

  void OnGUI()
  {
    for (int i = 0; i < visibleObjects.Count; ++i)
    {
      GUILayout.Box(string.Format("{0}: {1}", visibleObjects[i].name, visibleObjects[i].renderer.isVisible));
    }
  }
}
