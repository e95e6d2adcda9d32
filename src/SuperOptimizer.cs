/*
 * Merges registered GameObjects into one combined mesh per shared material, shows these on
 * combiner objects and hides the originals. addMesh and removeMesh only mark the set as dirty, and
 * LateUpdate then rebuilds at most once per frame. Combiners from the previous rebuild go back
 * into a pool and are reused; new ones are created only when the pool has none to give. Skinned
 * meshes are baked into temporary meshes, which are destroyed after merging.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperOptimizer : SingleScript<SuperOptimizer>
{
    /// <summary>
    /// Dirty flag read in LateUpdate, so many registrations within one frame cause a single
    /// rebuild.
    /// </summary>
    private bool _needCombine;
    private List<GameObject> _levelObjects = new List<GameObject>();
    private List<CombinerPoolProxy> _combiners = new List<CombinerPoolProxy>();
    private List<Mesh> _bakedMeshes = new List<Mesh>();
    /// <summary>
    /// The grouping key is the material reference, so only objects sharing the same material
    /// instance end up in one mesh.
    /// </summary>
    private Dictionary<Material, List<CombineInstance>> _combineInstances = new Dictionary<Material, List<CombineInstance>>();
    private ObjectPool<CombinerPoolProxy> _pool = new ObjectPool<CombinerPoolProxy>();


    private void Awake()
    {
        InitialiseInstance();
        SceneLoader.StartScene_Event += SceneLoadHandler;
    }

    public void addMesh(GameObject go)
    {
        _levelObjects.Add(go);
        _needCombine = true;
    }

    public void removeMesh(GameObject go)
    {
        // The object is reactivated because a rebuild hid it. List.Remove drops only the first
        // matching entry, so an object added twice stays registered once.
        _levelObjects.Remove(go);
        go.SetActive(true);
        _needCombine = true;
    }

    public bool containsItem(GameObject go)
    {
        return _levelObjects.Contains(go);
    }

    /// <summary>
    /// Rebuilds everything from scratch: the previous combiners go back to the pool with their
    /// merged meshes destroyed, and every registered object is regrouped.
    /// </summary>
    public void CombineMeshes()
    {
        //удаляем старьё
        for (int i = 0, iLen = _combiners.Count; i < iLen; i++)
        {
            // The merged mesh was created by this class, so it is destroyed here before its
            // combiner returns to the pool.
            Destroy(_combiners[i].Filter.sharedMesh);
            _pool.Return(_combiners[i]);
        }

        _combiners.Clear();
        _combineInstances.Clear();

        for (int i = 0, iLen = _levelObjects.Count; i < iLen; i++)
        {
            var renderer = _levelObjects[i].GetComponent<MeshRenderer>();
            var combine = new CombineInstance();

            if (renderer != null)
            {
                // Inverting worldToLocalMatrix gives the object's local-to-world matrix, so the
                // merged vertices come out in world space.
                combine.transform = _levelObjects[i].transform.worldToLocalMatrix;
                combine.transform = combine.transform.inverse;
                combine.mesh = _levelObjects[i].GetComponent<MeshFilter>().mesh;

                if (!_combineInstances.ContainsKey(renderer.sharedMaterial))
                {
                    _combineInstances.Add(renderer.sharedMaterial, new List<CombineInstance>());
                    _combineInstances[renderer.sharedMaterial].Add(combine);
                }
                else
                {
                    _combineInstances[renderer.sharedMaterial].Add(combine);
                }
            }
            else
            {
                // An object with neither renderer still gets an empty Mesh added to _bakedMeshes
                // and is hidden, but it joins no group.
                var skRenderer = _levelObjects[i].GetComponent<SkinnedMeshRenderer>();
                combine.transform = _levelObjects[i].transform.worldToLocalMatrix;
                combine.transform = combine.transform.inverse;
                combine.mesh = new Mesh();
                _bakedMeshes.Add(combine.mesh);

                if (skRenderer != null)
                {
                    // BakeMesh copies the skinned mesh's current pose into the new mesh.
                    skRenderer.BakeMesh(combine.mesh);

                    if (!_combineInstances.ContainsKey(skRenderer.sharedMaterial))
                    {
                        _combineInstances.Add(skRenderer.sharedMaterial, new List<CombineInstance>());
                        _combineInstances[skRenderer.sharedMaterial].Add(combine);
                    }
                    else
                    {
                        _combineInstances[skRenderer.sharedMaterial].Add(combine);
                    }
                }
            }

            // Every registered object is deactivated, whichever branch it took.
            _levelObjects[i].SetActive(false);
        }

        foreach (var material in _combineInstances.Keys)
        {
            var combinedMesh = new Mesh();
            // mergeSubMeshes and useMatrices are both true, so each group becomes a single submesh
            // with each part's matrix applied.
            combinedMesh.CombineMeshes(_combineInstances[material].ToArray(), true, true);

            // A pooled combiner is only given the new material and mesh.
            if (_pool.CanGetObject)
            {
                var combiner = _pool.SimpleGetObject();
                combiner.GetComponent<Renderer>().material = material;
                combiner.Filter.sharedMesh = combinedMesh;
                _combiners.Add(combiner);
            }
            else
            {
                // New combiners are children of this object with shadows off. They carry a
                // CombinerPoolProxy so later rebuilds can return them to the pool.
                var goComb = new GameObject(material.name + "combiner");
                goComb.transform.parent = transform;

                var mCombiner = goComb.AddComponent<MeshRenderer>();
                mCombiner.receiveShadows = false;
                mCombiner.castShadows = false;
                mCombiner.material = material;

                var fCombiner = goComb.AddComponent<MeshFilter>();
                fCombiner.sharedMesh = combinedMesh;

                var classCombiner = goComb.AddComponent<CombinerPoolProxy>();
                classCombiner.Init(mCombiner, fCombiner);

                _combiners.Add(classCombiner);
            }
        }

        // The baked copies are merged in by now.
        foreach (var mesh in _bakedMeshes)
            Destroy(mesh);
        _bakedMeshes.Clear();
    }

    private void LateUpdate()
    {
        if (_needCombine)
        {
            CombineMeshes();
            _needCombine = false;
        }
    }

    private void SceneLoadHandler(SceneType sceneType, SceneType prev)
    {
        // Entering a LEVEL scene empties the pool and the combiner list without destroying
        // anything, and the registered object list is kept. Other scene types change nothing.
        if (sceneType == SceneType.LEVEL)
        {
            _pool.Clear();
            _combiners.Clear();
        }
    }
}
