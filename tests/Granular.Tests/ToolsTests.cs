using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XMLSerializer;
using Xunit;

public class ToolsTests : GameTest {
	static float Area(List<Vector3> p) {
		float a = 0;
		for (int i = 0; i < p.Count; i++) {
			Vector3 q = p[(i + 1) % p.Count];
			a += p[i].x * q.y - q.x * p[i].y;
		}
		return System.Math.Abs(a / 2);
	}

	[Fact]
	public void TriangulateCutsAConcavePolygonIntoTrianglesOfTheSameArea() {
		List<Vector3> l = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 3, 0), new Vector3(0, 3, 0) };
		List<Vector3> points = new List<Vector3>();
		List<int> tris = new List<int>();
		Assert.True(new Triangulate().Process(l, ref points, ref tris));
		Assert.Equal(3 * (l.Count - 2), tris.Count);
		float sum = 0;
		for (int i = 0; i < points.Count; i += 3) {
			sum += Area(points.GetRange(i, 3));
		}
		Assert.Equal(Area(l), sum, 3);

		List<Vector3> line = new List<Vector3> { Vector3.zero, Vector3.one };
		Assert.False(new Triangulate().Process(line, ref points, ref tris));
	}

	[Fact]
	public void ExtrudeAddsTheShiftedFaceAndTheSides() {
		Mesh mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) }, uv = new Vector2[3], triangles = new[] { 0, 1, 2 } };
		GameObject go = new GameObject("Shape");
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		ExtrudeVolume extruder = go.AddComponent<ExtrudeVolume>();
		extruder.extrusionDirection = new Vector3(0, 0, 2);
		extruder.Extrude();

		Assert.Equal(new Vector3(1, 0, 2), mesh.vertices[4]);
		Assert.Equal(3 * 2 + 3 * 6 * 2, mesh.triangles.Length);
		Assert.Equal(new[] { 0, 1, 2, 5, 4, 3, 1, 0, 4, 0, 3, 4 }, mesh.triangles[0..12]);
	}

	[Fact]
	public void ControlPointPositionsFollowAMovedAndRotatedParent() {
		Transform parent = new GameObject("Shape").transform;
		parent.position = new Vector3(5, 0, 0);
		parent.rotation = Quaternion.AngleAxis(90, Vector3.up);
		ControlPoint point = new ControlPoint(1, new Vector3(1, 0, 0), parent, ControlPointType.move);
		Assert.Equal(new Vector3(5, 0, -1), point.WorldPosition);

		point.WorldPosition = new Vector3(5, 2, -3);
		Assert.Equal(new Vector3(3, 2, 0), point.position);
		point.MoveTo(new Vector3(0, 0, 1));
		Assert.Equal(new Vector3(6, 0, 0), point.ChangedWorldPosition);
	}

	public class Level : IFinalizeAfterSerialization {
		public string title;
		public List<Vector3> points = new List<Vector3>();
		[System.Xml.Serialization.XmlIgnore] public bool finalized;

		public void FinalizeAfterSerialization() { finalized = true; }
	}

	[Fact]
	public void SerializerSavesAndLoadsAnObjectAndFinalizesIt() {
		UnityXMLSerializer.folderPath = Path.Combine(Path.GetTempPath(), "granular-xml-" + System.Guid.NewGuid());
		Level level = new Level { title = "Cove", points = { new Vector3(1, 2, 3) } };
		UnityXMLSerializer.SerializeToFile(level, "cove");
		Level loaded = UnityXMLSerializer.DeserializeFromFile<Level>("cove");
		Assert.Equal("Cove", loaded.title);
		Assert.Equal(new Vector3(1, 2, 3), loaded.points[0]);
		Assert.True(loaded.finalized);
		Directory.Delete(UnityXMLSerializer.folderPath, true);
	}

	[Fact]
	public void GhostRoundTripsThroughTheRecordingXml() {
		GameSettings settings = new GameObject("Settings").AddComponent<GameSettings>();
		Ghost ghost = new Ghost(2, "Pingu") { totalTime = 12.5f };
		ghost.timeStamps.Add(new TimeStamp(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), 0.5f));
		ghost.grenadeInfos.Add(new GrenadeInfo(Vector3.zero, new Vector3(4, 0, 8), Vector3.up, 1, 0.8f));
		ghost.grenadeInfos.Add(new GrenadeInfo(true, 1, 2));
		settings.ghostRecord = ghost;
		SerializeGhost.SerializeCurrentRecording();
		settings.ghostReplayXml = settings.ghostRecordXml;
		SerializeGhost.DeserializeCurrentReplay();

		Ghost replay = settings.ghostReplay;
		Assert.Equal(new object[] { "Pingu", 2, 12.5f }, new object[] { replay.playerName, replay.level, replay.totalTime });
		Assert.Equal(new Vector3(1, 2, 3), replay.timeStamps[0].pos);
		Assert.Equal(ghost.timeStamps[0].rot.y, replay.timeStamps[0].rot.y, 5);
		Assert.Equal(new Vector3(4, 0, 8), replay.grenadeInfos[0].endPos);
		Assert.True(replay.grenadeInfos[1].isPurgeEvent);
		Assert.Equal(XMLTool.SerializeToXML(ghost), XMLTool.SerializeToXML(replay));
	}
}
