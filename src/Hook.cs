/*
 * Draws a two-point rope from transformA toward a planet at transformB. The rope shoots out over a
 * tenth of a second and stops lineLength short of the planet's centre, and a marker circle a third
 * of the planet's diameter sits on the planet. TransformA, TransformB and IsAttraction must be set
 * before Start, which reads them to place the circles. Update then repositions the rope every
 * frame and stops once either transform is gone, and attraction hooks also show a circle at the
 * start end.
 */
using UnityEngine;

public class Hook : MonoBehaviour
{
    [SerializeField] LineRenderer				lineRenderer;
    float										lineLength	= 8f;
    
    [SerializeField] private PackedSprite		hookEndCircle;
    [SerializeField] private PackedSprite		hookStartCircle;

    
    private Vector3								startPosition;
    private Vector3								end;
    private int									numberOfSegments;
    /// <summary>
    /// Launch is measured from this time: grappleLaunchSpeed 10 times elapsed seconds, clamped to
    /// 1, is the Lerp factor for the end, so 0.05 s after Start the rope is halfway out.
    /// </summary>
    private float								startTime;
    private float								grappleLaunchSpeed	= 10f;
    private bool								isAttraction;
    private Transform							transformA;
    private Transform							transformB;
    
    /// <summary>
    /// Lifts the rope and the circles 0.2 units on y so they draw just above the objects they
    /// connect.
    /// </summary>
    private float yOffset = 0.2f;
    
    public bool IsAttraction
    {
    	get { return isAttraction; }
    	set { isAttraction = value; }
    }

    public Transform TransformA
    {
    	get { return transformA; }
    	set { transformA = value; }
    }
    
    public Transform TransformB
    {
    	get { return transformB; }
    	set { transformB = value; }
    }


    void Start()
    {
    	// The start circle stays hidden unless the hook is an attraction hook.
    	hookStartCircle.gameObject.SetActive(false);	
    	
        lineRenderer.SetWidth(1f,1f);
        
        // Only two vertices are used: index 0 is the start and index numberOfSegments - 1 is the
        // end.
        numberOfSegments = 2;
        lineRenderer.SetVertexCount(numberOfSegments);

        startPosition	= transformA.position;
        startTime		= Time.time;
        
        // enable fixed-zero position circle
        if(isAttraction)
        {
        	hookStartCircle.gameObject.SetActive(true);
	        hookStartCircle.gameObject.transform.position 	= new Vector3(transformA.position.x, transformA.position.y + yOffset, transformA.position.z);
        }
        
        hookEndCircle.gameObject.transform.position		= new Vector3(transformB.position.x, transformB.position.y + yOffset, transformB.position.z);
        // transformB must carry a Planet, and Diameter/3 sizes the end circle on both axes.
        hookEndCircle.SetSize(transformB.gameObject.GetComponent<Planet>().Diameter/3, transformB.gameObject.GetComponent<Planet>().Diameter/3);
    }
    
    void Update()
    {
    	// Destroyed Unity objects compare equal to null, so updates stop once either end is
    	// destroyed.
    	if(lineRenderer && transformA != null && transformB != null)
    	{
			if(end == Vector3.zero)
	            end = transformA.position;
	
	        startPosition = transformA.position;
	        
	
	// first vertex position stays pinned
	        lineRenderer.SetPosition(0, new Vector3(startPosition.x, startPosition.y + yOffset, startPosition.z));
	
	
	// — — — — — — — — — — — - — — — — — — — — — - — — — — — — — — — — — — — //
	// last vertex position is held back from the target by the line length
	        // desired end position
	        Vector3 finalEnd 	= (transformB.position);
	        Vector3 directionTo = (finalEnd - startPosition).normalized;
	        // Pulls the end back 8 units from the planet's centre along the line from the start; a
	        // planet 20 units away gives a 12-unit rope, and a planet closer than 8 units puts the
	        // end on the far side of the start.
	        finalEnd	-= directionTo * lineLength;
	        
	        // lerp towards clamped position over time.
	        end = Vector3.Lerp(startPosition, finalEnd,
	                           Mathf.Clamp01(grappleLaunchSpeed * (Time.time - startTime)));
	        
	        // The end vertex gets the same y lift as the start; the texture is then tiled once per
	        // 3 units of drawn length, so a 12-unit rope repeats it 4 times.
	        lineRenderer.SetPosition(numberOfSegments - 1, 
	                                 new Vector3(end.x, end.y + yOffset, end.z));


	// — — — — — — — — — — — - — — — — — — — — — - — — — — — — — — — — — — — //
	// scale texture to match rope length
	// hard coded sprite size in final call
	        lineRenderer.sharedMaterial.mainTextureScale = new Vector2((end-startPosition).magnitude/3, 1);


	// — — — — — — — — — — — - — — — — — — — — — - — — — — — — — — — — — — — //
	// update circle positions
	        hookEndCircle.gameObject.transform.position		= new Vector3(transformB.position.x, transformB.position.y + yOffset, transformB.position.z);

	
	// — — — — — — — — — — — - — — — — — — — — — - — — — — — — — — — — — — — //
	// update fixed start circle position for attraction type hooks
		if(isAttraction)
		{
			// The start circle keeps transformA's x and z but sits at a fixed height of 20;
			// startPosition is reset at the top of each Update, so this change only affects the
			// circle.
			startPosition.y = 20f;
        	hookStartCircle.gameObject.transform.position = startPosition;
		}
		
	
	
		}
	
	}
	
	void OnDestroy()
	{
		Destroy(this.gameObject);
	}
}
