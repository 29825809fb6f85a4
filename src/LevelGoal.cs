using System.Xml.Serialization;
using UnityEngine;

public partial class LevelGoal: MonoBehaviour, IKillable {
}
