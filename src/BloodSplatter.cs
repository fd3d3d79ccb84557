/*
 * Scatters blood decals once at Start. It casts 50 random rays from one unit above the object and
 * puts a splat prefab flat on each surface hit within 25 units.
 */
using UnityEngine;

public class BloodSplatter : MonoBehaviour {
	[SerializeField] Texture[] bloodImages;
	[SerializeField] GameObject bloodSplatterPrefab;
	
	void Start()
	{
		for(int i = 0; i < 50; i ++)
		{
			RaycastHit hit;
			Vector3 randDir = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
			
			// The layer mask covers every layer except Ragdoll.
			if(Physics.Raycast(transform.position + Vector3.up, randDir, out hit, 25, ~(1<<LayerMask.NameToLayer("Ragdoll"))))
			{
				// The splat is lifted 0.01 along the hit normal so it sits just off the surface it
				// lies on.
				GameObject bloodSplat = Instantiate(bloodSplatterPrefab, hit.point + hit.normal*0.01f, Quaternion.identity) as GameObject;
				bloodSplat.transform.up = hit.normal;
				bloodSplat.transform.localScale *= Random.Range(1.0f, 4.0f);
				// The integer Random.Range excludes the upper bound, so any texture index can be
				// picked.
				bloodSplat.renderer.material.mainTexture = bloodImages[Random.Range(0, bloodImages.Length)];
			}
		}
	}
}
