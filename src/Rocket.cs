/*
 * Unity component whose only data is one GameObject reference, explode.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    public GameObject explode;
}
