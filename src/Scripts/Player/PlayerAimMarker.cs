/*
 * Draws an aim preview for the ability held in a slot. SetAimLine starts or stops aiming, and must
 * receive a slot before LateUpdate reads heldSlot. While aiming, each LateUpdate turns the slot's
 * cooldown into a charge that fades and thins the LineRenderer, then reshapes the line and hit
 * marker by the ability's aim marker kind. SetColor sets the tint whose alpha SetCharge later
 * scales.
 */
using UnityEngine;

public class PlayerAimMarker : MonoBehaviour
{
	[Header("Line")]
	[SerializeField] LineRenderer line;
	[SerializeField,Tooltip("Oppacitiy of aimline")] float oppacity;
	[SerializeField] float squareCutoff=2;
	[SerializeField] Vector3 lineOffset;
	[Space]
	[SerializeField] Transform hitMarker;
	[Space]
	[Header("Raycasting")]
	[SerializeField] LayerMask ignoreLayers;
	[SerializeField] LayerMask coneignoreLayers;

	bool aiming = false;
	AbilitySlot heldSlot;

	Color color;

	[SerializeField] AnimationCurve CooldownCurve;

	float lineWidth;
	private void Awake()
	{
		// Caches the full width so SetCharge scales from it each frame instead of shrinking an
		// already scaled width.
		lineWidth = line.startWidth;
	}

	public void SetColor(Color color)
	{
		this.color = color;
		color.a = oppacity;
		line.startColor = color;
		line.endColor = color;
	}
	
	private void SetCharge(float percentage)
	{
		// With percentage 0.5 and oppacity 0.8, alpha becomes 0.4 and the width becomes half of
		// lineWidth.
		color.a = percentage*oppacity;
		line.startColor = color;
		line.endColor = color;

		var width = percentage*lineWidth;
		line.startWidth = width;
		line.endWidth = width;
	}

	private void LateUpdate()
	{
		if (aiming)
			UpdateAimLine(heldSlot._heldAbility);

	}

	public void SetAimLine(AbilitySlot slot)
	{
		// A null slot stops aiming, but heldSlot keeps the previous slot.
		aiming = slot? true : false;
		if (aiming)
		{
			heldSlot = slot;
			ToggleAim(true);
		}
		else
		{
			ToggleAim(false);
		}
	}

	public void UpdateAimLine(Ability ability)
	{
		if (ability == null)
		{
			Debug.LogWarning("Trying to aim with no ability");
			return;
		}

		// A timer of 1 and a cooldownTime of 4 give 0.75 before the curve, and a timer of 0 gives
		// full charge.
		var percentage = 1f - (heldSlot.CooldownTimer / ability.cooldownTime);
		percentage = CooldownCurve.Evaluate(percentage);
		SetCharge(percentage);


		var length = 0f;

		// An aimScaleOveride of 0 means no override, so the ability's own scale is used.
		var scale = ability.aimScaleOveride == 0 ? ability._scale : ability.aimScaleOveride;

		switch (ability.aimMarker)
		{
			case AimMarker.line:
				length = GetRange(ability);
				AimLine(length,scale,ability._offsetFromPlayer,ability);
				break;
			case AimMarker.circle:
				// The circle marker hides the line and puts the hit marker at the ability's offset
				// distance ahead of the player.
				line.gameObject.SetActive(false);
				hitMarker.gameObject.SetActive(true);
				length = ability._offsetFromPlayer;
				hitMarker.localScale = Vector3.one * scale;
				hitMarker.position = transform.position + transform.forward * length;
				break;
			case AimMarker.cone:
				length = GetRange(ability);
				AimCone(length, ability.spawnAngle,15, ability._offsetFromPlayer);
				break;
			case AimMarker.square:
				length = GetRange(ability);
				AimSquare(length, scale,ability._offsetFromPlayer);
				break;
			case AimMarker.none:
				line.gameObject.SetActive(false);
				break;
			default:
				Debug.LogWarning($"Unhandled aimmarker: {ability.aimMarker} on Ability: {ability.name}", this);
				break;
		}
	}

	private float GetRange(Ability ability)
	{
		// A spawner with no own speed uses its spawned object's travel, capped by that object's
		// max distance: speed 10 and lifetime 2 give 20, capped to 15 if maxDistance is 15.
		if(ability._moveSpeed == 0 && ability.isSpawner)
		{
			return Mathf.Min((ability._spawnedObjParam._moveSpeed * ability._spawnedObjParam._lifeTime), ability._spawnedObjParam._maxDistance);
		}
		else if(ability._moveSpeed == 0)
		{
			return ability._range;
		}
		else
		{
			// A moving ability travels speed times duration, capped by _range.
			return Mathf.Min((ability._moveSpeed * ability.durationTime), ability._range);

		}
	}

	private void AimCone(float range, float angle, int rayCount, float offset=0)
	{
		// Rays are spread evenly across the full angle: 90 degrees with 15 rays gives steps of
		// about 6.43 degrees, from -45 to +45.
		var deg = angle/(rayCount-1);
		
		var start = transform.position;

		// The first and last nodes sit at the player, so the line outlines a closed fan.
		line.positionCount = rayCount + 2;
		SetLineNode(0, start);
		SetLineNode(rayCount+1, start);
	
		// A nonzero aimScaleOveride replaces the cone's range.
		if(heldSlot._heldAbility.aimScaleOveride != 0)
			range = heldSlot._heldAbility.aimScaleOveride;

		for (int i = 0; i < rayCount; i++)
		{
			var posDeg = -angle / 2 + deg * i;

			var direction = Quaternion.Euler(0, posDeg, 0) * transform.forward;

			RaycastHit hit;

			Vector3 r = start + direction*range;

			// Each ray stops at the first hit outside coneignoreLayers, so the fan hugs walls.
			if (Physics.Raycast(start, direction, out hit, range, ~coneignoreLayers))
			{
				r = hit.point;
			}
			SetLineNode(i+1, r);
		}
	}

	private void AimSquare(float range, float width, float offset = 0)
	{
		var start = transform.position + lineOffset;
	
		// The result is used as a half-width, so a scale of 3 gives a strip 2 units wide.
		width /= 3;

		line.positionCount = 4;
		SetLineNode(0, start + transform.right*width);
		SetLineNode(1, start - transform.right*width);
		SetLineNode(2, start + transform.forward * range - transform.right*width);
		SetLineNode(3, start + transform.forward * range + transform.right*width);

		// Looping joins the last corner back to the first, closing the rectangle.
		line.loop = true;
	}

	private void AimLine(float range, float scale, float offset, Ability ability)
	{
		var start = transform.position + lineOffset;
		// Only single-collision abilities are shortened to the first hit and show the hit marker.
		if (ability._maxNumberOfCollisions == 1)
		{
			RaycastHit hit;

			if ((Physics.Raycast(start, transform.forward, out hit, range, ~ignoreLayers)))
			{
				range = hit.distance;
			}
			hitMarker.gameObject.SetActive(true);
			hitMarker.localScale = Vector3.one * (scale);
			hitMarker.position = transform.position + transform.forward * range;
		}
		else
		{
			hitMarker.gameObject.SetActive(false);
		}
		line.positionCount = 2;
		SetLineNode(0, start + (transform.forward * offset));
		SetLineNode(1, start + (transform.forward * range));
		// Resets the loop that AimSquare may have turned on.
		line.loop = false;
	}

	private float MultiSearch(Ability ability, float range)
	{ 
		// The cast starts at the ability's offset, so the offset is added back to hit distances.
		var hits = Physics.RaycastAll(transform.position + transform.forward * ability._offsetFromPlayer, transform.forward, range);

		int hitIndex = 0;
		var maxHits = ability._moveSpeed == 0 ? ability._spawnedObjParam._maxNumberOfCollisions : ability._maxNumberOfCollisions;
		foreach (var hit in hits)
		{
			// Colliders whose layer ignores the Bullet layer, or that fade for occlusion, are
			// skipped without using up a marker.
			if (Physics.GetIgnoreLayerCollision(hit.collider.gameObject.layer, LayerMask.NameToLayer("Bullet")) || hit.collider.GetComponent<ObjectOcclusionFade>())
			{
				if (hitIndex >= maxHits)
					break;
				continue;
			}

			Debug.Log(hit.collider.name);
			hitIndex++;
			range = hit.distance + ability._offsetFromPlayer;
			hitMarker.GetChild(hitIndex).gameObject.SetActive(true);

			hitMarker.GetChild(hitIndex).position = transform.position + transform.forward * range;
			hitMarker.GetChild(hitIndex).localScale = Vector3.one * (ability.isSpawner ? ability._spawnedObjParam._aimScale : ability._scale);

			// The search stops at the first collider not tagged Enemy, Destructible or Player.
			if (!(hit.collider.tag == "Enemy" || hit.collider.tag == "Destructible" || hit.collider.tag == "Player"))
				break;

			if (hitIndex >= maxHits)
				break;

		}

		// If the hit budget is not used up, one more marker shows where travel ends.
		if (hitIndex < maxHits)
		{
			hitIndex++;
			hitMarker.GetChild(hitIndex).gameObject.SetActive(true);
			hitMarker.GetChild(hitIndex).position = transform.position + transform.forward * range;
			hitMarker.GetChild(hitIndex).localScale = Vector3.one * (ability.isSpawner ? ability._spawnedObjParam._aimScale : ability._scale);
		}

		// Markers past the last one used are hidden.
		for (int i = hitIndex+1; i < hitMarker.childCount; i++)
		{
			hitMarker.GetChild(i).gameObject.SetActive(false);
		}
		return range;
	}
	private float RayOne(float range, float offset)
	{
		RaycastHit hit = new RaycastHit();
		Debug.Log("Casting");
		if ((Physics.Raycast(transform.position + transform.forward * offset, transform.forward, out hit, range,~ignoreLayers)))
		{
			Debug.Log("Hit");
			// The offset is added so the returned distance is measured from the player.
			return hit.distance + offset;
		}

		return range;
	}
	public void ToggleAim(bool value)
	{
		// Enabling shows only the line, and the aim shape methods turn the hit marker on.
		line.gameObject.SetActive(value);

		if (!value)
			hitMarker.gameObject.SetActive(value);
	}

	private void SetLineNode(int node, Vector3 position)
	{
		// The height of every node is set to the player's height, so the vertical part of
		// lineOffset is dropped.
		position = new Vector3(position.x, transform.position.y, position.z);
		line.SetPosition(node, position);
	}
}
