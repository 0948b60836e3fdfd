/*
 * Animates a docking bay's two hatches. OpenBay and CloseBay only set a state, and Update swings
 * both hatches in opposite directions at 50° per second between 0° and 120°, so a full open or
 * close takes 2.4 s. Initialize must run before the first open or close.
 */
using UnityEngine;

public class MotherShipDockingBayScript : MonoBehaviour {
	
	enum State {
		CLOSED,
		OPENING,
		OPEN,
		CLOSING
	};
	
	Transform pUpperHatch;
	Transform pLowerHatch;

	State pState;

	float pDoorAngle;
	
	public void Initialize() {
		// The child whose name contains "Upper" becomes the upper hatch, and the other of the
		// first two children becomes the lower one.
		if(transform.GetChild(0).name.Contains("Upper")) {
			pUpperHatch = transform.GetChild(0);
			pLowerHatch = transform.GetChild(1);
		}
		else {
			pUpperHatch = transform.GetChild(1);
			pLowerHatch = transform.GetChild(0);
		}
	}
	
	public void OpenBay() {
		pState = State.OPENING;
	}
	
	public void CloseBay() {
		pState = State.CLOSING;
	}
	
	public bool IsBayOpen() {
		return pState == State.OPEN;
	}
	
	public bool IsBayClosed() {
		return pState == State.CLOSED;
	}
	
	void Update() {
		switch(pState) {
			case State.CLOSED:
			case State.OPEN:
			break;
		
			case State.OPENING: {
				pDoorAngle += 50.0f*Time.deltaTime;
				if(pDoorAngle > 120.0f) {
					pDoorAngle = 120.0f;
					pState = State.OPEN;
				}
				pUpperHatch.localRotation = Quaternion.Euler(-pDoorAngle, 0.0f, 0.0f);
				pLowerHatch.localRotation = Quaternion.Euler(pDoorAngle, 0.0f, -180.0f);
			}
			break;

			case State.CLOSING: {
				pDoorAngle -= 50.0f*Time.deltaTime;
				if(pDoorAngle < 0.0f) {
					pDoorAngle = 0.0f;
					pState = State.CLOSED;
				}
				pUpperHatch.localRotation = Quaternion.Euler(-pDoorAngle, 0.0f, 0.0f);
				pLowerHatch.localRotation = Quaternion.Euler(pDoorAngle, 0.0f, -180.0f);
			}
			break;
		}
	}
}
