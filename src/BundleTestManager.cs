/*
 * Debug IMGUI panel for testing asset bundle references and unloading. The top half of the screen
 * shows a scrolling grid of every bundle known to BundleManager. Each button toggles a reference
 * keyed by this object's name. The buttons below load a test prefab through Resources, instantiate
 * it, spawn its first spawn prefab, destroy those instances and unload unused assets, so that
 * memory release can be watched step by step.
 */
using UnityEngine;

public class BundleTestManager : MonoBehaviour
{
    private Vector2 m_bundleScrollPos;
    private BundleTestPrefab m_testPrefab;
    private BundleTestPrefab m_testInstance;
    private GameObject m_testObject;

    private void OnGUI()
    {
        int cols = 4;
        float rowHeight = 20;
        // rowHeight is subtracted as a margin before splitting into columns: a 1940 pixel wide
        // screen gives (1940 - 20) / 4 = 480 pixels per button.
        float width = ((float)Screen.width - rowHeight) / cols;
        // Button height is 5% of the screen width, so a 1940 pixel wide screen gives 97 pixels.
        float height = (float)Screen.width * 0.05f;

        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height * 0.5f));

        m_bundleScrollPos = GUILayout.BeginScrollView(m_bundleScrollPos);

        GUILayout.BeginHorizontal();

        int col = 0;

        foreach (Bundle bundle in BundleManager.Instance.bundles)
        {
            BundleReference bundleRef = BundleManager.Instance.FindBundle(bundle);

            // Green means this object currently holds a reference, and clicking removes it. Red
            // means it holds none, and clicking adds one.
            if (bundleRef.HasReference(gameObject.name))
            {
                GUI.contentColor = Color.green;

                if (GUILayout.Button(bundle.name, GUILayout.Width(width), GUILayout.Height(height)))
                {
                    bundleRef.RemoveReference(gameObject.name);
                }
            }
            else
            {
                GUI.contentColor = Color.red;

                if (GUILayout.Button(bundle.name, GUILayout.Width(width), GUILayout.Height(height)))
                {
                    bundleRef.AddReference(gameObject.name);
                }
            }

            // Reset after each button so the tint doesn't leak onto the buttons drawn below the
            // grid.
            GUI.contentColor = Color.white;

            // Closes the row and opens a new one after every fourth button. The final
            // EndHorizontal closes whatever row is still open.
            if (++col >= cols)
            {
                col = 0;

                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }

        GUILayout.EndHorizontal();

        GUILayout.EndScrollView();

        // In this else-if chain, GUILayout.Button draws its button when it is evaluated. A click
        // on one button therefore hides the later buttons in the chain for that frame. Create and
        // Spawn are only drawn while their instance is null, because && short-circuits.
        if (m_testPrefab == null)
        {
            if (GUILayout.Button("Load test prefab", GUILayout.Width(width), GUILayout.Height(height)))
            {
                m_testPrefab = Resources.Load<BundleTestPrefab>("Common/Prefabs/test_prefab");
            }
        }
        else if (GUILayout.Button("Unlink test prefab", GUILayout.Width(width), GUILayout.Height(height)))
        {
            m_testPrefab = null;
        }
        else if (m_testInstance == null && GUILayout.Button("Create test instance", GUILayout.Width(width), GUILayout.Height(height)))
        {
            m_testInstance = Instantiate(m_testPrefab);
        }
        else if (m_testObject == null && GUILayout.Button("Spawn test object", GUILayout.Width(width), GUILayout.Height(height)))
        {
            // Instantiates the first entry of the prefab's spawn list directly, not the test
            // prefab itself, so it can be destroyed on its own.
            m_testObject = Instantiate(m_testPrefab.spawnParams.prefabs[0]);
        }

        if (m_testInstance != null && GUILayout.Button("Destroy test instance", GUILayout.Width(width), GUILayout.Height(height)))
        {
            // The reference is cleared next so the Create button reappears on the next GUI pass.
            DestroyImmediate(m_testInstance.gameObject);
            m_testInstance = null;
        }

        if (m_testObject != null && GUILayout.Button("Destroy test object", GUILayout.Width(width), GUILayout.Height(height)))
        {
            DestroyImmediate(m_testObject);
            m_testObject = null;
        }

        if (GUILayout.Button("Unload unused assets", GUILayout.Width(width), GUILayout.Height(height)))
        {
            // Only frees assets with no remaining references, so unlinking and destroying first
            // lets the test prefab's assets be released.
            Resources.UnloadUnusedAssets();
        }

        GUILayout.EndArea();
    }
}
