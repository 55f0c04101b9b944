/*
 * Declares an empty MonoBehaviour component that adds no behaviour.
 */
using UnityEngine;
using Assets.Server;
using Assets.Teacher.scripts;
using Assets.common;
using App.Component;
using Assets.common.draw;

namespace Assets.Student
{
    public class LoginWithName : MonoBehaviour
    {
        
    }
}
