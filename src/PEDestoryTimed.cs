using UnityEngine;

/// <summary>
/// Unity still calls the empty Start and Update while this component is enabled.
/// </summary>
public class PEDestoryTimed : MonoBehaviour {
    void Start () {
                
    }
    
    // Update is called once per frame
    void Update () {
       
    }
}
