using System;
using UnityEngine;
using VisualDebugging;

// The physics test scene of src/VisualDebugging, as the editor would have saved it: an arena floor,
// a spawner of cubes and one of spheres (inactive prefabs with a blank physics material), an
// explosion with its particles, and an object for each Visualize* helper beside the arena.
public static class VisualDebuggingScene
{
	static readonly Type[] s_helpers =
	{
		typeof(VisualizeBoxCollider), typeof(VisualizeBoxCollider2D), typeof(VisualizeCameraFrustum),
		typeof(VisualizeCapsuleCollider), typeof(VisualizeCharacterController), typeof(VisualizeCircleCollider),
		typeof(VisualizeLight), typeof(VisualizeMeshBounds), typeof(VisualizePoint2D), typeof(VisualizePoint3D),
		typeof(VisualizeSphereCollider), typeof(VisualizeVelocity2D), typeof(VisualizeVelocity3D),
	};

	public static void Build()
	{
		// The spawners' grid lies on y = 0 within ±25; the floor's top is at the copies' bottom.
		GameObject arena = new GameObject("Arena");
		arena.transform.position = new Vector3(0, -1, 0);
		arena.AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);

		Spawner("CubeSpawner", Prefab("Cube", typeof(CubeScript)));
		Spawner("SphereSpawner", Prefab("Sphere", typeof(SphereScript)));
		new GameObject("Explosion", typeof(ParticleSystem), typeof(ExplosionScript));

		for (int i = 0; i < s_helpers.Length; i++)
			new GameObject(s_helpers[i].Name, s_helpers[i]).transform.position = new Vector3(-24 + 4 * i, 0, -30);
	}

	// An inactive prefab (the spawner activates its last copy) with the script's required components.
	static GameObject Prefab(string name, Type script)
	{
		GameObject prefab = EngineLoop.Prefab(name, script);
		prefab.GetComponent<Collider>().material = new PhysicMaterial { name = name };
		prefab.SetActive(false);
		return prefab;
	}

	static void Spawner(string name, GameObject prefab)
	{
		new GameObject(name).AddComponent<ObjectSpawner>().objectPF = prefab;
	}
}
