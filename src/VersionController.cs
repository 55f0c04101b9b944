/*
 * Copies the application version into a static field and a UI text when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionController : MonoBehaviour
{
    private static string m_version;

    public Text objVersion;

    void Start ()
    {
        m_version = Application.version;
        objVersion.text = m_version;
    }

    /// <summary>
    /// Returns null until some instance's Start has run.
    /// </summary>
    public static string GetVersion ()
    {
        return m_version;
    }
}
