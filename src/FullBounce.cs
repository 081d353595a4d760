/*
 * Reads this object's Rigidbody2D height each physics step and exposes it as BouncePosition. Awake
 * seeds the value before the first step. Every collision entry raises onBounceOnce.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody2D))]
public class FullBounce : MonoBehaviour {

	public event Action onBounceOnce;

	private Rigidbody2D rigidbody;
	private float bouncePosition;
	public float BouncePosition { get { return bouncePosition; } }

	private void Awake()
	{
		rigidbody = GetComponent<Rigidbody2D>();
		bouncePosition = rigidbody.position.y;
	}

	private void FixedUpdate()
	{
		bouncePosition = rigidbody.position.y;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (onBounceOnce != null)
			onBounceOnce();
	}
}
