using System;
using System.Collections.Generic;
using UnityEngine;
using VisualDebugging;
using Xunit;

public class VisualDebuggingTests
{
	static List<GameObject> Copies(string prefab) { return EngineLoop.SceneObjects().FindAll(go => go.name == prefab + "(Clone)"); }

	[Fact]
	public void EachSpawnerFillsItsGridAndActivatesOnlyTheLastCopy()
	{
		Play.Start("VisualDebugging");
		foreach (string prefab in new[] { "Cube", "Sphere" })
		{
			List<GameObject> copies = Copies(prefab);
			Assert.Equal(625, copies.Count);
			Assert.Equal(new Vector3(-24.5f, 0, -24.5f), copies[0].transform.position);
			Assert.Equal(new Vector3(23.5f, 0, 23.5f), copies[624].transform.position);
			Assert.Equal(new[] { copies[624] }, copies.FindAll(go => go.activeSelf));
		}
	}

	[Fact]
	public void TheActiveCubeAndSphereGetTheirOwnFrictionAndBouncinessInRange()
	{
		Play.Start("VisualDebugging");
		PhysicMaterial cube = Copies("Cube")[624].GetComponent<BoxCollider>().material;
		PhysicMaterial sphere = Copies("Sphere")[624].GetComponent<SphereCollider>().material;
		foreach (PhysicMaterial m in new[] { cube, sphere })
		{
			Assert.InRange(m.dynamicFriction, 0f, 1f);
			Assert.InRange(m.bounciness, 0f, 1f);
		}
		Assert.NotEqual(cube.dynamicFriction, sphere.dynamicFriction);
		Assert.NotEqual(cube.bounciness, sphere.bounciness);
	}

	[Fact]
	public void TheExplosionHidesUntilActivatedThenPushesTheBodiesWithinItsRadiusOfARandomPoint()
	{
		Play.Start("VisualDebugging");
		GameObject explosion = EngineLoop.SceneObjects().Find(go => go.name == "Explosion");
		Assert.False(explosion.activeSelf);
		explosion.SetActive(true);
		Vector3 first = explosion.transform.position;
		EngineLoop.Seconds(0.5f);
		Assert.True(explosion.activeSelf);
		EngineLoop.Seconds(0.6f);
		Assert.False(explosion.activeSelf);

		foreach (GameObject copy in Copies("Cube")) copy.SetActive(true);
		List<Rigidbody> bodies = new List<Rigidbody>();
		foreach (GameObject go in EngineLoop.SceneObjects())
			if (go.activeInHierarchy && go.GetComponent<Rigidbody>() != null) bodies.Add(go.GetComponent<Rigidbody>());
		Vector3[] before = bodies.ConvertAll(b => b.velocity).ToArray();
		explosion.SetActive(true);
		Vector3 point = explosion.transform.position;
		float radius = explosion.GetComponent<ExplosionScript>().explosionRadius;
		Assert.NotEqual(first, point);
		Assert.True(Mathf.Abs(point.x) <= 24.5f && point.y == 0 && Mathf.Abs(point.z) <= 24.5f);
		int pushed = 0;
		for (int i = 0; i < bodies.Count; i++)
		{
			float distance = Vector3.Distance(bodies[i].position, point);
			bool moved = bodies[i].velocity != before[i];
			if (distance < radius - 0.5f) { Assert.True(moved); pushed++; }
			else if (distance > radius + 1f) Assert.False(moved);
		}
		Assert.True(pushed > 0);
	}

	[Fact]
	public void EachVisualizeHelperIsGoneAfterTheFirstFrameWhileItsRequiredComponentStays()
	{
		Play.Start("VisualDebugging");
		foreach (Type type in typeof(VisualizeLight).Assembly.GetTypes())
		{
			if (type.Namespace != "VisualDebugging" || !type.Name.StartsWith("Visualize")) continue;
			GameObject go = GameObject.Find(type.Name);
			Assert.Null(go.GetComponent(type));
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				Assert.NotNull(go.GetComponent(r.m_Type0));
		}
	}
}
