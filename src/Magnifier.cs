/*
 * Component exposing a scene-taking Initialize and a per-frame Update, both with empty bodies.
 */
using UnityEngine;

public class Magnifier : MonoBehaviour
{
    public void Initialize(SceneManager scene)
    {

    }

    void Update()
    {

    }
}
