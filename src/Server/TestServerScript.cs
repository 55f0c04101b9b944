/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using UnityEngine;
using Assets.Server;

namespace Assets.Server
{
    public class TestServerScript : MonoBehaviour
    {

    }
}
