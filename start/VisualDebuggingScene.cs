using System;
using UnityEngine;
using VisualDebugging;

// The physics test scene of src/VisualDebugging, as the editor would have saved it: an arena floor,
// a spawner of cubes and one of spheres (prefabs with a blank physics material), an explosion with
// its particles, and an object for each Visualize* helper beside the arena. The spawners fill the
// sparsest grid (spacing 4: 169 copies each), since the 625 copies each of the default make the
// stand-in's frames too slow.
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

	// An active prefab, as a prefab asset is, with the script's required components.
	static GameObject Prefab(string name, Type script)
	{
		GameObject prefab = EngineLoop.Prefab(name, script);
		prefab.GetComponent<Collider>().material = new PhysicMaterial { name = name };
		return prefab;
	}

	static void Spawner(string name, GameObject prefab)
	{
		ObjectSpawner spawner = new GameObject(name).AddComponent<ObjectSpawner>();
		spawner.objectPF = prefab;
		spawner.totalSpawn = ObjectSpawner.CubeNum.low;
	}
}
