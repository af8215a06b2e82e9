using UnityEngine;

/// <summary>
/// Empty behaviour with no fields, so attaching it has no effect.
/// </summary>
public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
