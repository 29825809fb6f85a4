/*
 * Animates the penguin rig procedurally each frame from the player's state. Start caches each
 * bone's rest pose and reads the player through Blackboard.playerCharacter, which PlayerCharacter
 * sets in its Awake. Update reads contact, steering and braking from that player. It swings the
 * thighs between inspector-set pose pairs and twists the spine, chest and neck about their up
 * axes. It also pulls the arms and hands toward their rot2 poses. Foot, twist and phase values
 * carry over between frames in the fields at the end of the class.
 */
using UnityEngine;

public class PenguinAnimator : MonoBehaviour {

    private PlayerCharacter pc;
    private CollisionNormal cn;

    private Transform t;

    public Transform Neck, Head;
    public Transform Spine, Chest, Hips, ThighR, ThighL, LegR, LegL, FootR, FootL;
    public Transform ShoulderR, ShoulderL, ArmR, ArmL, HandR, HandL;

    Vector3 posNeck, posHead;
    Vector3 posSpine, posChest, posHips, posThighR, posThighL, posLegR, posLegL, posFootR, posFootL;
    Vector3 posShoulderR, posShoulderL, posArmR, posArmL, posHandR, posHandL;

    Quaternion rotNeck, rotHead;
    Quaternion rotSpine, rotChest, rotHips, rotThighR, rotThighL, rotLegR, rotLegL, rotFootR, rotFootL;
    Quaternion rotShoulderR, rotShoulderL, rotArmR, rotArmL, rotHandR, rotHandL;

    /// <summary>
    /// Thigh pose pairs set in the inspector; Update blends each thigh from its rot1 to its rot2
    /// value by a foot phase in the 0..1 range.
    /// </summary>
    public Quaternion rot1rotThighR, rot2rotThighR, rot1rotThighL, rot2rotThighL;

	/// <summary>
	/// Update blends each arm and hand from its cached rest rotation toward the matching rot2
	/// value.
	/// </summary>
	public Quaternion rot1rotArmR, rot2rotArmR, rot1rotArmL, rot2rotArmL, rot1rotHandR, rot2rotHandR, rot1rotHandL, rot2rotHandL;
	/// <summary>
	/// Start fills these with the angle and axis of the rotation that takes each rest pose to its
	/// rot2 pose.
	/// </summary>
	public Vector3 axisArmR, axisArmL, axisHandR, axisHandL;
	public float angleArmR, angleArmL, angleHandR, angleHandL;
	/// <summary>
	/// Caches rest poses before Update overwrites the bones' local rotations, so later blends
	/// always start from the authored pose.
	/// </summary>
	void Start(){
		pc = Blackboard.playerCharacter;
		cn = pc.GetComponentInChildren<CollisionNormal>();
		t = transform;

		posNeck   = Neck.localPosition;
		posHead   = Head.localPosition;
		posSpine  = Spine.localPosition;
		posChest  = Chest.localPosition;
		posHips   = Hips.localPosition;
		posThighR = ThighR.localPosition;
		posThighL = ThighL.localPosition;
		posLegR   = LegR.localPosition;
		posLegL   = LegL.localPosition;
		posFootR  = FootR.localPosition;
		posFootL  = FootL.localPosition;

		posShoulderR = ShoulderR.localPosition;
		posShoulderL = ShoulderL.localPosition;
		posArmR      = ArmR.localPosition;
		posArmL      = ArmL.localPosition;
		posHandR     = HandR.localPosition;
		posHandL     = HandL.localPosition;

		rotNeck   = Neck.localRotation;
		rotHead   = Head.localRotation;
		rotSpine  = Spine.localRotation;
		rotChest  = Chest.localRotation;
		rotHips   = Hips.localRotation;
		rotThighR = ThighR.localRotation;
		rotThighL = ThighL.localRotation;
		rotLegR   = LegR.localRotation;
		rotLegL   = LegL.localRotation;
		rotFootR  = FootR.localRotation;
		rotFootL  = FootL.localRotation;

		rotShoulderR = ShoulderR.localRotation;
		rotShoulderL = ShoulderL.localRotation;
		rotArmR      = ArmR.localRotation;
		rotArmL      = ArmL.localRotation;
		rotHandR     = HandR.localRotation;
		rotHandL     = HandL.localRotation;

		(rot2rotArmR * Quaternion.Inverse(rotArmR)).ToAngleAxis(out angleArmR, out axisArmR);
		(rot2rotArmL * Quaternion.Inverse(rotArmL)).ToAngleAxis(out angleArmL, out axisArmL);
		(rot2rotHandR * Quaternion.Inverse(rotHandR)).ToAngleAxis(out angleHandR, out axisHandR);
		(rot2rotHandL * Quaternion.Inverse(rotHandL)).ToAngleAxis(out angleHandL, out axisHandL);
	}

	
	void Update(){
		// currentPlayerVelocity is a squared speed, so this maps squared speeds 0..1500 to 0..1.
		float velocity = Mathf.Clamp01(pc.currentPlayerVelocity / 1500.0f);
		velocity = 1.0f;
		
		// Shared clock in radians: ten per second, so one sine cycle lasts about 0.63 s.
		float angle = Time.time * 10.0f;

		// The foot clock runs four times faster while CollisionNormal reports no contact. It is
		// never wrapped, which the sine calls below tolerate.
		feetP += Time.deltaTime * (!cn.LenientColliding ? 4.0f : 1.0f);
		
		// Maps the sine to 0..1. The second value is half a cycle later, so the two always add up
		// to 1.
		float offsetWing1 = (Mathf.Sin(angle) + 1.0f) / 2.0f;
		float offsetWing2 = (Mathf.Sin(angle + Mathf.PI) + 1.0f) / 2.0f;
		
		// Same pair at twice the frequency. It drives the head-bob component of the foot phases.
		float offsetHead1 = (Mathf.Sin(angle * 2.0f) + 1.0f) / 2.0f;
		float offsetHead2 = (Mathf.Sin(angle * 2.0f + Mathf.PI) + 1.0f) / 2.0f;
		
		// A small bob in the range 0..0.1, rectified so it pulses four times per clock cycle.
		float offsetArm1 = Mathf.Abs(Mathf.Sin(angle * 4.0f) * 0.1f * velocity);
		float offsetArm2 = Mathf.Abs(Mathf.Sin(angle * 4.0f + Mathf.PI) * 0.1f * velocity);
		
		// In contact, each foot phase is half oscillation and half a target between 0.2 and 0.5.
		// Twists eases 10% per frame toward 0.9.
		if (cn.LenientColliding) {
			feetPhase1 = Mathf.Lerp((Mathf.Sin(feetP) + 1.0f) / 2.0f, offsetHead1 * 0.3f + 0.2f, 0.5f);
			feetPhase2 = Mathf.Lerp((Mathf.Sin(feetP + Mathf.PI) + 1.0f) / 2.0f, offsetHead2 * 0.3f + 0.2f, 0.5f);
			flips = Mathf.Lerp(flips, 0.3f, 0.1f);
			twists = Mathf.Lerp(twists, 0.9f, 0.1f);
		} else {
			// Without contact, the two blends leave a quarter of the oscillation and three
			// quarters of a target between 0.45 and 0.55. For example, an oscillation of 1 with a
			// target of 0.5 gives 0.625.
			feetPhase1 = Mathf.Lerp((Mathf.Sin(feetP) + 1.0f) / 2.0f, offsetHead1 * 0.1f + 0.45f, 0.5f);
			feetPhase2 = Mathf.Lerp((Mathf.Sin(feetP + Mathf.PI) + 1.0f) / 2.0f, offsetHead2 * 0.1f + 0.45f, 0.5f);
			
			feetPhase1 = Mathf.Lerp(feetPhase1, offsetHead1 * 0.1f + 0.45f, 0.5f);
			feetPhase2 = Mathf.Lerp(feetPhase2, offsetHead2 * 0.1f + 0.45f, 0.5f);
			flips = Mathf.Lerp(flips, 0.1f * velocity, 0.1f);
			twists = Mathf.Lerp(twists, 0.1f, 0.1f);
		}
		
		// Wings:
		ThighL.localRotation = Quaternion.Lerp(rot1rotThighL, rot2rotThighL, feetPhase1);
		// Each thigh uses a different phase of the antiphase pair, so one swings forward while the
		// other swings back.
		ThighR.localRotation = Quaternion.Lerp(rot1rotThighR, rot2rotThighR, feetPhase2);

		// Adds a yaw of up to ±10 × twists degrees to the rest rotation. With twists near 0.9 this
		// sweeps about ±9 degrees. Chest and neck use the opposite phase, so they counter-rotate
		// against the spine.
		Spine.localRotation = rotSpine * Quaternion.Lerp(
			Quaternion.AngleAxis(-10.0f * twists, Spine.up),
			Quaternion.AngleAxis(10.0f * twists, Spine.up),
			offsetWing1
		);
		
		Chest.localRotation = rotChest * Quaternion.Lerp(
			Quaternion.AngleAxis(-10.0f * twists, Chest.up),
			Quaternion.AngleAxis(10.0f * twists, Chest.up),
			offsetWing2
		);
		
		Neck.localRotation = rotNeck * Quaternion.Lerp(
			Quaternion.AngleAxis(-10.0f * twists, Neck.up),
			Quaternion.AngleAxis(10.0f * twists, Neck.up),
			offsetWing2
		);
		
		// The blend weight is the largest of the bob, the steer amount and the brake amount, each
		// minus the bob. The left side negates steer, so steering to negative values raises the
		// left arm. For example, steer −0.8 with a bob of 0.05 gives 0.75. Quaternion.Lerp clamps
		// the weight to 0..1.
		ArmL.localRotation = Quaternion.Lerp(rotArmL, rot2rotArmL, Mathf.Max(new float[]{offsetArm1, -pc.currentSteerAmount - offsetArm1, pc.currentBrakeAmount - offsetArm1}));
		HandL.localRotation = Quaternion.Lerp(rotHandL, rot2rotHandL, Mathf.Max(new float[]{offsetArm2, -pc.currentSteerAmount - offsetArm2, pc.currentBrakeAmount - offsetArm2}));
		ArmR.localRotation = Quaternion.Lerp(rotArmR, rot2rotArmR, Mathf.Max(new float[]{offsetArm1, pc.currentSteerAmount - offsetArm1, pc.currentBrakeAmount - offsetArm1}));
		HandR.localRotation = Quaternion.Lerp(rotHandR, rot2rotHandR, Mathf.Max(new float[]{offsetArm2, pc.currentSteerAmount - offsetArm2, pc.currentBrakeAmount - offsetArm2}));
	}

    /// <summary>
    /// Per-frame state kept between Updates. Flips and twists are eased values, and feetP is the
    /// accumulated foot clock in radians.
    /// </summary>
    float flips = 0.0f;
    float twists = 0.0f;
    float feetP = 0.0f;

    float feetPhase1 = 0.0f;
    float feetPhase2 = 0.0f;


}
