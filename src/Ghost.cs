using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Carries the GrenadeInfo of one recorded event.
/// </summary>
public delegate void GhostRecordEvent(GrenadeInfo info);

/// <summary>
/// For types that need a final setup step after XML deserialization.
/// </summary>
public interface IFinalizeAfterSerialization
{
	/// <summary>
	/// Called afterwards the ghost has been initialized.
	/// </summary>
	void FinalizeAfterSerialization();
}
