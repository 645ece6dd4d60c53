using UnityEngine;

public class TouchWaiter : MonoBehaviour
{
    // Singleton
    public static TouchWaiter Instance;

    // Check if is waiting the touch
	private bool _isWaiting = false;
		
	public void Awake()
	{
		Instance = this;
        _isWaiting = false;
	}
	
    //Start waiting for a touch
	public void StartWait()
	{
		_isWaiting = true;
	}
	
    // Check if the window has been touched
	public bool IsTouched()
	{
		// True also before StartWait is ever called, since not waiting counts as touched.
		return (!_isWaiting);
	}
	
    // Check if is waiting for a touch
	public bool IsWaiting()
	{
		return(_isWaiting);
	}
	
    // Force the stop of the wait
	public void StopWait()
	{
		_isWaiting = false;
	}
	
	public void Update()
	{
		// Treat the touch
		if(Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			if( IsWaiting() )
			{
				StopWait();
			}
		}		
	}
}
