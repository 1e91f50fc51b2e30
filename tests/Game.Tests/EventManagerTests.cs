/*
 * Builds a scene holding only an EventManager that knows one id. Enqueue must deliver nothing at
 * once, and after one Host.Step the GameStarted handler must have run exactly once with the queued
 * 7.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EventManagerTests
	{
		[Fact]
		public void EnqueuedEventIsDeliveredOnLateUpdateNotBefore()
		{
			Host.Reset();
			Host.RegisterScene("Events", () =>
			{
				EventManager manager = new GameObject("EventManager").AddComponent<EventManager>();
				manager.Set("possibleEventIds", new[] { "GameStarted" });
			});
			Host.LoadScene("Events");
			List<object[]> delivered = new List<object[]>();
			EventManager.Instance.AddHandler("GameStarted", (id, args) => delivered.Add(args));

			EventManager.Instance.Enqueue("GameStarted", 7);
			EventManager.Instance.Enqueue("NotListed");
			Assert.Empty(delivered);

			Host.Step();
			Assert.Single(delivered);
			Assert.Equal(7, delivered[0][0]);
		}
	}
}
