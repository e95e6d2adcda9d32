/*
 * Registers renderers tagged BatchItem under this object with the SuperOptimizer singleton and
 * lets callers add or remove them later. Mesh renderers must be active in the hierarchy as well as
 * on their own object; skinned ones need only their own active flag. The list and _size are fixed
 * in Awake, so if the singleton is absent then, both later methods do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Launching batching to the meshrenders.
/// For example, if a character make branch-crash - we must push on status "on batching"
/// </summary>
public class RenderProxy : MonoBehaviour {
	private const string BATCH_TAG = "BatchItem";
	
	private int _size;
	private List<Renderer> _batchList = new List<Renderer>();
	
	private void Awake() {
		
		
		if (SingleScript<SuperOptimizer>.instance != null) {

			GameObject gObj;
			int comCount;

			MeshRenderer[] meshRens = gameObject.GetComponentsInChildren<MeshRenderer>(true);
			comCount = meshRens.Length;
			for (int i = 0; i < comCount; i++){
				gObj = meshRens[i].gameObject;
				if (gObj.tag == BATCH_TAG && gObj.activeSelf && gObj.activeInHierarchy){
					_batchList.Add(meshRens[i]);
					SingleScript<SuperOptimizer>.instance.addMesh(gObj);
				} 
			}
			
			
			
			SkinnedMeshRenderer[] skinMeshRen = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			comCount = skinMeshRen.Length;
			for (int i = 0; i < comCount; i++){
				gObj = skinMeshRen[i].gameObject;
				if (gObj.tag == BATCH_TAG && gObj.activeSelf){
					_batchList.Add(skinMeshRen[i]);					
					SingleScript<SuperOptimizer>.instance.addMesh(gObj);
				} 
			}
			
			_size = _batchList.Count;
		}
		
	}
	
	public void PushToBatcher() {
		
		
		if (!SingleScript<SuperOptimizer>.isNull)
			for (int i = 0; i < _size; i++) {
			// containsItem is checked first so repeated calls neither add an object twice nor
			// remove one that is not registered.
			if (!SingleScript<SuperOptimizer>.instance.containsItem(_batchList[i].gameObject)) {
				SingleScript<SuperOptimizer>.instance.addMesh(_batchList[i].gameObject);
			}
		}
		
	}
	
	public void RemoveFromBatcher() {
		
		if (!SingleScript<SuperOptimizer>.isNull)
			for (int i = 0; i < _size; i++) {
			
			if (SingleScript<SuperOptimizer>.instance.containsItem(_batchList[i].gameObject)) {
				SingleScript<SuperOptimizer>.instance.removeMesh(_batchList[i].gameObject);
			}
		}
		
	}
}
