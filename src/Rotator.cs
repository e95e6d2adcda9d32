/*
 * Spins the object about its local forward axis at a speed drawn once in Awake from 50 to 200
 * degrees per second; the angle passed to Rotate is negative.
 */
using UnityEngine;

public class Rotator : CustomBehaviour {

	float _rotationSpeed;
	float _rotationSpeedMin = 50.0f;
	float _rotationSpeedMax = 200.0f;
	Vector3 _rotateVector ;

	void Awake() {
		_rotationSpeed = Random.Range(_rotationSpeedMin,_rotationSpeedMax);
		_rotateVector = Vector3.forward;
	}
	void Update () {
		transform.Rotate(_rotateVector,-_rotationSpeed*Time.deltaTime);
	}

}
