using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
/// <summary>
/// Reached as a single instance through Singleton; it has no behaviour of its own.
/// </summary>
public class setBorder : Singleton<setBorder>
{
    // Start is called before the first frame update
    void Start()
    {

    }
}
