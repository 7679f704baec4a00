using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts on a fresh player with its own saved data folder.</summary>
	public abstract class HostTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected HostTest()
		{
			Host.Reset();
			Application.persistentDataPath = DataPath;
		}

		/// <summary>A later launch: a fresh player on the same saved data.</summary>
		protected void Relaunch()
		{
			Host.Reset();
			Application.persistentDataPath = DataPath;
		}

		public virtual void Dispose()
		{
			Host.Reset();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", null);
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}
