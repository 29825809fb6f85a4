/*
 * Forwards each frame's input to the player from the Blackboard. Restart and return are checked
 * first, even while dead, and a throw press while dead respawns.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour {

	PlayerCharacter pc;

	private void Start(){
		pc = Blackboard.playerCharacter;
	}
	
	private void Update () {
		if(Input.GetButton("RestartLevel")){
			pc.RestartLevel();
		}
		

		
		// Skipped once the targets report success.
		if(Input.GetButton("ReturnToCheckPoint") || (Blackboard.deadScreen.isDead && Input.GetButtonDown("Throw"))){
			if(!Blackboard.targetScript.Success){

				if(Blackboard.targetScript.NotSingleTargetDestroyed){
					pc.RestartLevel();
				} else {
					pc.ReturnToCheckPoint();
				}
			}

			return;
		}

		if(Blackboard.deadScreen.isDead){
			return;
		}
		
		if(Input.GetButtonDown("Throw")){
			pc.ThrowGrenade(Input.mousePosition);
		}
		if(Input.GetButtonDown("Detonate")){
			pc.DetonateGrenades();
		}

		pc.Steer(Input.GetAxis("Steer"));
		pc.Brake(Input.GetAxis("Brake"));
	}

}
