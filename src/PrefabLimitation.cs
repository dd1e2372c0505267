/*
 * Measures how many copies of each test prefab can be spawned before the frame rate drops below
 * targetFPS. TestAll loads prefabs from Resources folders named after the last segment of each
 * test folder, adds those assigned directly, and runs TestPrefab on each in turn. TestPrefab
 * spawns stepPrefabCount copies per step, and after each step CalculateFPS lets Update average the
 * frame rate for stepTimeCount seconds. The count before the failing step is summed per prefab
 * name over testTimes runs. CopyToResources copies the test folders' prefabs into a Resources
 * folder where that loading finds them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class PrefabLimitation : MonoBase {

    /// <summary>
    /// Copies go under Assets/__Tmp/Resources/, and a folder named Resources is where
    /// Resources.LoadAll looks at run time.
    /// </summary>
    private static string ResourceRoot = "Assets/__Tmp/";
    private static string ResourceFolder = ResourceRoot + "Resources/";

    public List<string> testFolders = new List<string> { "Assets/_prefabs/_pinball" };
    public List<GameObject> testPrefabs = new List<GameObject>();
    [InspectorTooltip("how many times we'r gonna test, the result is the average value.")]
    public int testTimes = 1;
    [InspectorTooltip("Testing of a prefab will end if the FPS drops below this.")]
    public float targetFPS = 30;
    [InspectorTooltip("How many prefabs will be added in a step.")]
    public int stepPrefabCount = 4;
    [InspectorTooltip("Test the average FPS in this time after every step.")]
    public float stepTimeCount = 2f;
    [InspectorTooltip("Press this key on the remote to start testing.")]
    public KeyCode remoteTestButton = KeyCode.Alpha0;

    //no Serializable
    private bool isTesting = false;

    /// <summary>
    /// Average frame rate of the current step; TestPrefab keeps adding steps while this stays at or
    /// above targetFPS.
    /// </summary>
    float currentFps;

    private bool calculating = false;
    private float accumTime = 0;
    private int frames = 0;
    private List<GameObject> currObjects = new List<GameObject>();     
    StringBuilder sb = new StringBuilder();


    /// <summary>
    /// Per prefab name, the sum over all runs of the highest copy count that still held targetFPS;
    /// dividing by testTimes gives the average.
    /// </summary>
    private Dictionary<string, int> prefabBounds = new Dictionary<string, int>();
    

    public void StartTesting()
    {
        // Update calls this every frame the key is held, so this guard stops overlapping runs;
        // isTesting is set before TestAll first yields.
        if (isTesting || !Application.isPlaying)
            return;
        StartCoroutine(TestAll());
    }

    public void CopyToResources()
    {
        if (Directory.Exists(ResourceFolder))
        {
            DeleteDirectory(ResourceFolder);
        }
        Directory.CreateDirectory(ResourceFolder);

        foreach (var folder in testFolders)
        {
            var targetDir = new DirectoryInfo(folder);
            if (!targetDir.Exists)
            {
                sb.Remove(0, sb.Length);
                DebugExt.Warning(sb.Append("[qa---] your test folder ").Append(folder).Append(" doesn't exist!").ToString());
                continue;
            }
            var files = targetDir.GetFiles("*.prefab", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                sb.Remove(0, sb.Length);
                // Copies keep their folders from the test folder's own name down, e.g.
                // "_pinball/sub/", so loading the test folder's last segment finds nested ones too.
                sb.Append(ResourceFolder).Append(file.DirectoryName.Substring(targetDir.Parent.FullName.Length + 1)).Append("/");

                if (!Directory.Exists(sb.ToString()))
                    Directory.CreateDirectory(sb.ToString());

                sb.Append(file.Name);
                File.Copy(file.FullName, sb.ToString(), true);
            }
        }
    }

    public void DeleteCopiedResources()
    {
        DeleteDirectory(ResourceFolder);
        DeleteDirectory(ResourceRoot);
    }
#region event call back
    void Update()
    {
        if (Input.GetKey(remoteTestButton) || Input.GetKeyDown(remoteTestButton))
            StartTesting();
        if (calculating)
        {
            // Time.timeScale/Time.deltaTime is this frame's rate, e.g. 1/0.02 = 50 at normal time
            // scale; dividing by frames gives the mean of per-frame rates.
            accumTime += Time.timeScale/Time.deltaTime;
            ++frames;
            currentFps = accumTime / frames;
        }
    }

    void OnGUI()
    {
    }
#endregion

#region testing
    IEnumerator TestAll()
    {
        isTesting = true;
        prefabBounds.Clear();
        // With testTimes 0 or less nothing is tested, prefabBounds stays empty, and the averaging
        // below never divides by it.
        for (int times = testTimes; times > 0; --times)
        {

            List<UnityEngine.Object> fos = new List<Object>();
            int idx = -1;
            foreach (var folder in testFolders)
            {
                // Only the last path segment is used, e.g. Assets/_prefabs/_pinball loads
                // Resources path _pinball; a name without "/" gives idx -1 and is used whole.
                idx = folder.LastIndexOf("/");
                fos.AddRange(Resources.LoadAll(folder.Substring(idx + 1)));
            }
            foreach (var fo in fos)
            {
                if (fo == null)
                    continue;
                yield return StartCoroutine(TestPrefab(fo));
            }
            foreach (var go in testPrefabs)
            {
                if (go == null)
                    continue;
                yield return StartCoroutine(TestPrefab(go));
            }

        }

        if (prefabBounds.Count > 0)
        {
            int maxp = 0;
            foreach (var key in prefabBounds.Keys)
            {
                sb.Remove(0, sb.Length);
                maxp = prefabBounds[key] / testTimes;
            }
        }
        isTesting = false;
    }




    IEnumerator TestFile(FileInfo fi)
    {
        sb.Remove(0, sb.Length);
        string filename = fi.Name;
        // Cuts everything from the first ".prefab" on, e.g. door.prefab becomes door, because
        // Resources.Load takes names without the extension.
        filename = filename.Remove(filename.IndexOf(".prefab"));


        sb.Remove(0, sb.Length);
        string resFile = sb.Append(fi.Directory.Name).Append("/").Append(filename).ToString();
        if (Application.isEditor)
        {
            sb.Remove(0, sb.Length);
            if (!File.Exists(sb.Append(ResourceFolder).Append(fi.Directory.Name).Append("/").Append(fi.Name).ToString()))
            {
                sb.Remove(0, sb.Length);
                DebugExt.Warning(sb.Append("[qa---] can't find file ").Append(resFile).ToString());
                yield break;
            }
        }

        var inst = Resources.Load(resFile, typeof(GameObject));
        if (inst == null)
        {
            sb.Remove(0, sb.Length);
            DebugExt.Warning(sb.Append("[qa---] can't load ").Append(resFile).Append(", jump over").ToString());
            yield break;
        }

        yield return StartCoroutine(TestPrefab(inst));

        DestroyImmediate(inst, true);
        Resources.UnloadUnusedAssets();
    }



    IEnumerator TestPrefab(UnityEngine.Object goo)
    {
        // Starts just above the target so that at least one step always runs.
        currentFps = targetFPS + 1;
        int sx = 0;
        while (currentFps >= targetFPS)
        {
            for (int i = 0; i < stepPrefabCount; ++i)
            {
                // Copies fill rows of 10 along x from -5 to 4, with a new row one unit further in
                // z every 10 copies and one unit higher every 100 (integer division); e.g. copy
                // 123 sits at (-2, 2.5, 12).
                GameObject obj = ObjectCacheManager.Spawn<GameObject>(
                    goo,
                    new Vector3(-5 + sx % 10, 1.5f + sx / 100, sx / 10),
                    Quaternion.identity);
                currObjects.Add(obj);
                ++sx;
            }
            yield return StartCoroutine(CalculateFPS());
        }
        // The last step is the one that fell below the target, so its copies are not counted; e.g.
        // with 4 per step, failing on the third step records 8.
        if (!prefabBounds.ContainsKey(goo.name))
            prefabBounds.Add(goo.name, currObjects.Count - stepPrefabCount);
        else
            prefabBounds[goo.name] += currObjects.Count - stepPrefabCount;

        currObjects.ForEach(delegate(GameObject obj)
        {
            ObjectCacheManager.Despawn(obj);
        });
        currObjects.Clear();
        // After every copy is despawned, a forced collection and a half-second pause let the frame
        // rate settle before the next prefab starts.
        System.GC.Collect();
        yield return new WaitForSeconds(0.5f);
    }



    IEnumerator CalculateFPS()
    {
        // Resetting the totals makes each step measure only its own frames, which Update adds up
        // while calculating is true.
        currentFps = 0;
        accumTime = 0;
        frames = 0;
        calculating = true;
        yield return new WaitForSeconds(stepTimeCount);
        calculating = false;
    }
#endregion
    private void DeleteDirectory(string folder)
    {
        DirectoryInfo targetDir = new DirectoryInfo(folder);
        if (!targetDir.Exists)
            return;
        FileInfo[] files = targetDir.GetFiles("*.*", SearchOption.AllDirectories);
        foreach (var file in files)
        {
            DeleteFile(file.FullName);
        }
        // The folder's own read-only flag is cleared only after its files are done, just before
        // Directory.Delete removes the whole tree.
        FileAttributes attr = File.GetAttributes(folder);
        attr &= ~FileAttributes.ReadOnly;
        File.SetAttributes(folder, attr);
        Directory.Delete(folder, true);
    }
    private void DeleteFile(string file)
    {
        FileAttributes attr = File.GetAttributes(file);
        attr &= ~FileAttributes.ReadOnly;
        File.SetAttributes(file, attr);
        File.Delete(file);
    }
}
