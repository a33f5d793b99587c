/*
 * Moves a body at a set velocity every physics step until stopped, and raises game over when it
 * touches another collider on its own layer.
 */
using UnityEngine;


public class Satellite : MonoBehaviour {

	public int Number;
	public LineRenderer lineRenderer;
	public TextMesh textMesh;

	private Vector3 Speed;

	void Start()
	{
		if (lineRenderer == null)
		{
			lineRenderer = gameObject.AddComponent<LineRenderer>();
		}
		lineRenderer.useWorldSpace = true;
	}

	public void FireTo(Vector3 direction)
	{
		Speed = direction;
	}

	void FixedUpdate () {
		// Translate defaults to local space, so Speed is applied along the object's own axes,
		// scaled by the fixed step.
		transform.Translate(Speed*Time.deltaTime);
	}

	public void OnAttached()
	{
		Speed = Vector3.zero;

	}

	void OnTriggerEnter(Collider aCollider)
	{

		if(!Game.Instance().gameIsRun())
			return;

		Debug.Log("TriggerEntered with " + aCollider);


		// Only same-layer colliders end the game, and the body halts first.
		if(aCollider.gameObject.layer == this.gameObject.layer)
		{
			Speed = Vector3.zero;
			Game.Instance().OnGameOver();
		}

	}

	public void OnGameOver()
	{
		SphereCollider collider = GetComponent<SphereCollider>();
		Destroy(collider);
	}

	public void OnVictory()
	{
		SphereCollider collider = GetComponent<SphereCollider>();
		Destroy(collider);

	}
}
