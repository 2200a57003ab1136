using System;
using System.Collections.Generic;
using UnityEngine;
using VisualDebugging;
using Xunit;

public class VisualDebuggingTests
{
	static List<GameObject> Copies(string prefab) { return EngineLoop.SceneObjects().FindAll(go => go.name == prefab + "(Clone)"); }

	[Fact]
	public void EachSpawnerFillsItsGridWithActiveCopies()
	{
		Play.Start("VisualDebugging");
		foreach (string prefab in new[] { "Cube", "Sphere" })
		{
			List<GameObject> copies = Copies(prefab);
			Assert.Equal(169, copies.Count);
			Assert.Equal(new Vector3(-24.5f, 0, -24.5f), copies[0].transform.position);
			Assert.Equal(new Vector3(23.5f, 0, 23.5f), copies[168].transform.position);
			Assert.True(copies.TrueForAll(go => go.activeSelf));
		}
	}

	[Fact]
	public void EachCubeAndSphereGetsItsOwnFrictionAndBouncinessInRange()
	{
		Play.Start("VisualDebugging");
		PhysicMaterial cube = Copies("Cube")[0].GetComponent<BoxCollider>().material, other = Copies("Cube")[1].GetComponent<BoxCollider>().material;
		PhysicMaterial sphere = Copies("Sphere")[0].GetComponent<SphereCollider>().material;
		foreach (PhysicMaterial m in new[] { cube, other, sphere })
		{
			Assert.InRange(m.dynamicFriction, 0f, 1f);
			Assert.InRange(m.bounciness, 0f, 1f);
		}
		Assert.NotEqual(cube.dynamicFriction, other.dynamicFriction);
		Assert.NotEqual(cube.bounciness, sphere.bounciness);
	}

	[Fact]
	public void ActivateExplosionPushesTheBodiesWithinItsRadiusAwayFromItsPointAndNoOthers()
	{
		Play.Start("VisualDebugging");
		GameObject explosion = EngineLoop.SceneObjects().Find(go => go.name == "Explosion");
		Assert.False(explosion.activeSelf);
		List<GameObject> bodies = Copies("Cube");
		bodies.AddRange(Copies("Sphere"));
		Vector3[] before = bodies.ConvertAll(body => body.transform.position).ToArray();
		Assert.Equal("", Commands.Run("activate Explosion"));
		Assert.True(explosion.activeSelf);
		Vector3 point = explosion.transform.position;
		float radius = explosion.GetComponent<ExplosionScript>().explosionRadius;
		EngineLoop.Seconds(0.2f);
		int pushed = 0;
		for (int i = 0; i < bodies.Count; i++)
		{
			Vector3 away = before[i] - point, moved = bodies[i].transform.position - before[i];
			moved.y = 0;
			if (away.magnitude < radius - 0.5f) { Assert.True(Vector3.Dot(moved, away) > 0, bodies[i].name + " moved " + moved); pushed++; }
			else if (away.magnitude > radius + 1f) Assert.Equal(Vector3.zero, moved);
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
