/*
 * Serializable data for a ghost run. A Ghost holds its level, player name, total time, ordered
 * pose TimeStamps and GrenadeInfo entries. The parameterless constructors let XmlSerializer
 * rebuild these objects when a replay is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TimeStamp {
	public Vector3 pos;
	public Quaternion rot;
	public float time;

	public TimeStamp() {
	}

	public TimeStamp( Vector3 position, Quaternion rotation, float time ) {
		pos = position;
		rot = rotation;
		this.time = time; 
	}
}

[Serializable]
public class GrenadeInfo {
	public float throwTime;
	public float flightDuration;
	public Vector3 startPos;
	public Vector3 endPos;
	public Vector3 normal;

	public bool isPurgeEvent = false;
	/// <summary>
	/// Read only when isPurgeEvent is true; -1 tells GhostPlayer to purge every live grenade.
	/// </summary>
	public int purgeCount;
	public bool doesExplode = true;
	
	public GrenadeInfo() {
	}
	
	public GrenadeInfo( Vector3 startPos, Vector3 endPos, Vector3 surfaceNormal, float throwTime, float flightDuration ) {
		this.throwTime = throwTime;
		this.flightDuration = flightDuration;
		this.normal = surfaceNormal;
		this.startPos = startPos;
		this.endPos = endPos;
	}
	
	/// <summary>
	/// Builds a purge event instead of a throw; the time goes into throwTime so GhostPlayer fires
	/// it when replay reaches that time.
	/// </summary>
	public GrenadeInfo( bool purgeWithExplosion, int purgeCount, float time) {
		this.purgeCount = purgeCount;
		this.doesExplode = purgeWithExplosion;

		this.isPurgeEvent = true;
		this.throwTime = time;
	}
}

[Serializable]
public class Ghost {
	public List<TimeStamp> timeStamps = new List<TimeStamp>();

	public List<GrenadeInfo> grenadeInfos = new List<GrenadeInfo>();
	
	public string playerName;
	public int level;
	public float totalTime;

	public Ghost() {
	}

	public Ghost( int level, string playerName ) {
		this.level = level;
		this.playerName = playerName;
	}
}
