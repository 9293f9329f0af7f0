/*
 * Lets the player pick scene objects with the left mouse button and drag them inside a bounded
 * box, while the camera pans when the cursor nears a screen edge. Update turns a raycast hit into
 * the root of its hierarchy and unlocks its position on press. It tracks a one-second window for a
 * second click, moves the object through its Rigidbody while the button is held and locks it again
 * on release. CalculateCenterObject fills the shared min and max fields by walking tagged
 * children, and getMinValues and getMaxValues read those fields, so it must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class MovementController : MonoBehaviour
{

    public Camera cam;
    public Camera camFoto; 
    public float rotationSpeed= 8f;
    public float sizingFactor= 0.0002f;
    private float speed = 800000f;
    private GameObject lastSpawn;
    private float startSize;
    private float startX;
    /// <summary>
    /// Screen position of the grabbed object; its z is the depth at which mouse points are turned
    /// back into world points while dragging.
    /// </summary>
    public Vector3 screenSpace;
    /// <summary>
    /// World distance between the object and the point under the mouse at grab time, added back
    /// each frame so the object does not jump to the cursor.
    /// </summary>
    public Vector3 offset;
    private bool one_click = false;
    private bool rotate = false;
    /// <summary>
    /// Time of the first click, compared against a one-second window in Update.
    /// </summary>
    private float time_for_double_click = 0f;
    private GameObject target = null;
    private bool _mouseState;
    public GameObject singleObject;
    private bool second_click = false;
    private Quaternion fromRotation= new Quaternion();
    private Quaternion toRotation= new Quaternion();
    private float yDeg= 0;
    private float xDeg= 0;

    private Vector3 screenSpace2;
    private Vector3 offset2;
    public SeleccionarHerramienta tool;
    public SavePanel panel;
    /// <summary>
    /// Bounds written by CalculateMinimContainerBox; they only hold real values after
    /// CalculateCenterObject has run.
    /// </summary>
    public float xMin= 0;
    public float xMax= 0;
    public float yMin= 0;
    public float yMax= 0;
    public float zMin= 0;
    public float zMax= 0;
    public SceneController sc;
    public GameObject scrollObjects;
    public GameObject prefab;
    private GameObject finish;
    // Start is called before the first frame update
    void Start()
    {
        // Replaces any Inspector value, so a SceneController must sit on the same GameObject or
        // Update fails on sc.finishPanel.
        sc= (SceneController)GetComponent(typeof(SceneController));
    }

    // Update is called once per frame
    void Update()
    {
        // While the finish panel is shown, no press, drag or release is handled.
        if(sc.finishPanel.activeSelf) return;
        float doubleclickRange= 1f;
        if (Input.GetMouseButtonDown(0)) 
        {
            
            target = GetClickedObject(out RaycastHit hit);
            if (target != null)
            {
                // Drags always act on the top of the hierarchy, so clicking a child part moves the
                // whole assembly.
                target = GetParent(target.transform).gameObject;
               // Only rotation is locked here; position stays free so MovePosition can drag it.
               target.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationY| RigidbodyConstraints.FreezeRotationX| RigidbodyConstraints.FreezeRotationZ;
               sc.updateSelectedObject(target);
               // A press while one_click is still set counts as a second click and sets rotate
               // instead of recording a new grab.
               if (!one_click)
               {
                   one_click = true;
                   time_for_double_click = Time.time;
                   screenSpace = cam.WorldToScreenPoint(target.transform.position);
                   offset = target.transform.position - cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,screenSpace.z));
                   screenSpace2 = Camera.main.WorldToScreenPoint(cam.transform.position);
                   offset2 = cam.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,screenSpace.z));

               }
               else
               {
                   rotate= true;
                   startX = Input.mousePosition.x;
               }
            }
            
           
            
        }
         // The first click expires after one second unless a second click arrived. Example: a
         // press at t=5.0 and another at t=5.6 sets rotate; with no second press, the state resets
         // once Time.time passes 6.0.
         if (one_click && !rotate  && (Time.time - time_for_double_click > doubleclickRange))
        {
            one_click = false;
            _mouseState = true;
            rotate = false;
            // target is nulled on release, so the offsets are only refreshed if the button is
            // still held.
            if(target!=null){
                screenSpace = cam.WorldToScreenPoint(target.transform.position);
                offset = target.transform.position - cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,screenSpace.z));
                screenSpace2 = Camera.main.WorldToScreenPoint(cam.transform.position);
                offset2 = cam.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,screenSpace.z));

            }
        }
        if (Input.GetMouseButtonUp(0))
        {
             _mouseState= false;
            if (rotate)
            {
                one_click = false;
                rotate= false;
            }
             second_click= false;
             if(target != null){
                 target.GetComponent<Rigidbody>().velocity= Vector3.zero;
             }
            
             if(target != null){
               // After release, position and rotation are both locked so the object stays where it
               // was dropped.
               target.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
             }
             target= null;
        }
        if ((Input.GetMouseButton(0)) )
        {
              if(target!= null){
           Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
 
           Vector3 curPosition = cam.ScreenToWorldPoint(curScreenSpace) + offset; 
          Transform parent = target.transform;
          if(target.transform.parent != null){
            parent= GetParent(target.transform);
          }
            // The axis where the camera-to-object vector is largest is treated as the view
            // direction and left unchanged. Example: camera at (13,13,-40), object at (13,13,-10)
            // gives (0,0,-30), so only x and y move. If two components tie for the largest,
            // neither of them moves.
            Vector3 dirToTarget= cam.transform.position-parent.transform.position;
            float maximo= Mathf.Max(Mathf.Abs(dirToTarget.x), Mathf.Abs(dirToTarget.y), Mathf.Abs(dirToTarget.z));
              Vector3 p= parent.position;
             // x and y are kept between 1 and 26 and z between -26 and -1. p carries each accepted
             // axis forward, so later MovePosition calls include the earlier ones.
             if(curPosition.x > 1 && curPosition.x <26 && Mathf.Abs(dirToTarget.x)<maximo)
                {
                    Rigidbody rbody = parent.GetComponent<Rigidbody>();
             rbody.MovePosition(new Vector3(curPosition.x, p.y, p.z));
             p= new Vector3(curPosition.x, p.y, p.z);
                }
             if(curPosition.y > 1 && curPosition.y <26 && Mathf.Abs(dirToTarget.y)<maximo)
             {   Rigidbody rbody = parent.GetComponent<Rigidbody>();
             rbody.MovePosition(new Vector3(p.x, curPosition.y, p.z));
              p= new Vector3(p.x, curPosition.y, p.z);
               }
            
            
              
             if(curPosition.z < -1 && curPosition.z > -26 && Mathf.Abs(dirToTarget.z)<maximo)
             {   
                Rigidbody rbody = parent.GetComponent<Rigidbody>();
             rbody.MovePosition(new Vector3(p.x, p.y, curPosition.z));
              p= new Vector3(p.x, p.y, curPosition.z);}


             int screenWidth= Screen.width;
             int screenHeight= Screen.height;
             int panDistance= 50;
             int dollyDistance= 5;
             // Within 50 pixels of an edge, the camera slides along its own right or up axis at 5
             // units per second.
             if(Input.mousePosition.x > screenWidth - panDistance){
                cam.transform.position+= cam.transform.right *dollyDistance * Time.deltaTime;
             }
             if( Input.mousePosition.x< 0 + panDistance){
                cam.transform.position-= cam.transform.right *dollyDistance * Time.deltaTime;

             }
             if(Input.mousePosition.y> screenHeight - panDistance){
                cam.transform.position+= cam.transform.up *dollyDistance * Time.deltaTime;

             }
             if(Input.mousePosition.y< 0 + panDistance){
                cam.transform.position-= cam.transform.up *dollyDistance * Time.deltaTime;

             }
         
              }
        }
        

    }

 

    

    public Vector3 CalculateCenterObject(Transform transform){
         // Infinite starting values let the first visited position set both the min and the max; a
         // lone root gives min equal to max.
         xMax = float.NegativeInfinity;
        xMin= float.PositiveInfinity;
        yMax = float.NegativeInfinity;
        yMin= float.PositiveInfinity;
        zMax = float.NegativeInfinity;
        zMin= float.PositiveInfinity;
        CalculateMinimContainerBox(transform);
        // Example: pivots at (0,0,0) and (4,2,-6) give the center (2,1,-3). Only transform
        // positions count, not mesh extents.
        return new Vector3((xMax+xMin)/2, (yMax+yMin)/2, (zMax+zMin)/2);

      
    }

    private void CalculateMinimContainerBox(Transform transform){
        if(transform.position.x<xMin){
            xMin= transform.position.x;
        }
        if(transform.position.x>xMax){
            xMax= transform.position.x;
        }
          if(transform.position.y<yMin){
            yMin= transform.position.y;
        }
        if(transform.position.y>yMax){
            yMax= transform.position.y;
        }
          if(transform.position.z<zMin){
            zMin= transform.position.z;
        }
        if(transform.position.z>zMax){
            zMax= transform.position.z;
        }

        // Only children tagged Object3D are visited, and an untagged child hides its whole
        // subtree.
        foreach(Transform child in transform){
            if(child.tag== "Object3D"){
                CalculateMinimContainerBox(child);
            }
        }
    }

     public GameObject GetClickedObject(out RaycastHit hit)
 {
     GameObject target = null;
     Ray ray = cam.ScreenPointToRay(Input.mousePosition);
 
     if (Physics.Raycast(ray.origin, ray.direction * 10, out hit))
     {
         target = hit.collider.gameObject;
        // Hits on objects tagged Estatico or named Target count as no selection, though hit is
        // still filled.
        if(target.tag == "Estatico" || target.name== "Target"){
            target=null;
        }
        
     }
 
     return target;
 }

  ///<summary>Retorna referencia al padre de un objeto. </summary>
    public static Transform GetParent(Transform ob)
    {
        // Climbs to the top of the hierarchy, not just one level, and returns ob itself when it
        // has no parent.
        Transform Parent = ob;
        while (Parent.parent != null)
        {
            Parent = Parent.parent;
        }
        return Parent;
    }

    public Vector3 getMinValues(){
        return new Vector3(xMin,yMin,zMin);
    }

     public Vector3 getMaxValues(){
        return new Vector3(xMax,yMax,zMax);
    }
}
