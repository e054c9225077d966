/*
 * Every lifecycle method here has an empty body, so the component does nothing at runtime.
 */
using UnityEngine;

public class FindLocalizeLabel : MonoBehaviour
{
    void Awake()
    {

	}
	
    void Start()
    {

    }
    void OnDestroy()
    {
	}
	void OnEnable()
	{
	}
}
