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
	public void ACubeAndASphereGetTheirOwnFrictionAndBouncinessInRange()
	{
		Play.Start("VisualDebugging");
		PhysicMaterial cube = Copies("Cube")[0].GetComponent<BoxCollider>().material;
		PhysicMaterial sphere = Copies("Sphere")[0].GetComponent<SphereCollider>().material;
		foreach (PhysicMaterial m in new[] { cube, sphere })
		{
			Assert.InRange(m.dynamicFriction, 0f, 1f);
			Assert.InRange(m.bounciness, 0f, 1f);
		}
		Assert.NotEqual(cube.dynamicFriction, sphere.dynamicFriction);
		Assert.NotEqual(cube.bounciness, sphere.bounciness);
	}

	[Fact]
	public void ActivateExplosionPushesTheBodiesWithinItsRadiusAwayFromItsPointAndNoOthers()
	{
		Play.Start("VisualDebugging");
		GameObject explosion = EngineLoop.SceneObjects().Find(go => go.name == "Explosion");
		Assert.False(explosion.activeSelf);
		Assert.Equal("", Commands.Run("activate Explosion"));
		Assert.True(explosion.activeSelf);
		Vector3 point = explosion.transform.position;
		float radius = explosion.GetComponent<ExplosionScript>().explosionRadius;
		List<GameObject> bodies = Copies("Cube");
		bodies.AddRange(Copies("Sphere"));
		int pushed = 0;
		foreach (GameObject body in bodies)
		{
			Vector3 away = body.transform.position - point, velocity = body.GetComponent<Rigidbody>().velocity;
			if (away.magnitude < radius - 0.5f) { Assert.True(Vector3.Dot(velocity, away) > 0); pushed++; }
			else if (away.magnitude > radius + 1f) Assert.Equal(Vector3.zero, velocity);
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
