/*
 * Static registry that lets scene components find each other: components store themselves in these
 * fields, usually in Awake, and other scripts read them from here. A field stays null until its
 * owner has done so.
 */
using UnityEngine;

public class Blackboard {
	public static PlayerCharacter playerCharacter;
	public static GameManager manager;
	public static GameSettings settings;
	public static SoundBank soundBank;
	public static DeadScreen deadScreen;
	public static CollisionNormal collisionNormal;
	public static TargetScript targetScript;
	public static VictoryScreen victoryScreen;
	public static ShowRigHUD rigHud;
	public static ShowMessageHUD messageHud;
	public static MenuScript menuScript;
	public static BgMusic bgMusic;
	public static ScoreClientCommunication scoring;
	public static GhostManager ghostManager;
}
