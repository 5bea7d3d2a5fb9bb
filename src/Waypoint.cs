/*
 * Waypoints form a linked track through next, which is set by hand or by AutoAssign's raycasts.
 * Each waypoint's width comes from its local x scale, narrowed by ai_range, and
 * GetOffsetedPosition picks a point across it. Respawn slots are handed out as unique indices per
 * waypoint. The editor gizmos show the allowed range, the edges linking to next and the spawn
 * height.
 */
using UnityEngine;
using System.Collections;
using System;

//Contains location data for a portion of the map
[Serializable]
public class Waypoint : MonoBehaviour {
	
	//AI drifts allowed between this and the next waypoint
	public Rangef ai_range = new Rangef(-1, 1);
	public float spawnOffset = 0.0f;
	
	public Waypoint next = null;
	public bool helper = false;
	public bool startOfHelper = false;
	
	[HideInInspector]
	public int id = 0;
	[HideInInspector]
	public int nextID = 0;
	[HideInInspector]
	public float distanceToNext = 0.0f;
	[HideInInspector]
	public float totalDistance = 0.0f;
	[HideInInspector]
	public Waypoint previous = null;
	
	//All spawn positions for a waypoint need to be unique
	private System.Collections.ArrayList usedIndexes = new System.Collections.ArrayList();
	
	public static Int32 waypointLayer = 1;
	
	/// <summary>
	/// Returns the smallest index not in use. For example, with 0, 1 and 3 taken it returns 2, and
	/// released indices are reused.
	/// </summary>
	public Int32 AquireRespawnOffsetIndex() {
		var index = 0;
		while (usedIndexes.Contains(index))
			index++;
		usedIndexes.Add(index);
		return index;
	}
	
	public void ReleaseRespawnOffsetIndex(Int32 index) {
		usedIndexes.Remove(index);
	}
	
	/// <summary>
	/// Frees the index only after delay seconds, so the slot stays reserved in the meantime. It
	/// must be started as a coroutine.
	/// </summary>
	public IEnumerator ReleaseRespawnOffsetIndexAfterDelay(Int32 index, float delay) {
		yield return new WaitForSeconds(delay);
		usedIndexes.Remove(index);
	}
		
	public void OnDrawGizmosSelected() {
		var myTransform = transform;
		var myPosition = myTransform.position;
		
		// The clamped values are written back into ai_range, so selecting the waypoint in the
		// editor pulls out-of-range values into -1..1.
		ai_range.min = Mathf.Clamp(ai_range.min, -1, 1);
		ai_range.max = Mathf.Clamp(ai_range.max, -1, 1);
		
		// dir is half the local x scale along the right axis, so an ai_range of -1..1 spans the
		// full width.
		var dir = myTransform.TransformDirection(Vector3.right) * (myTransform.localScale.x * .5f);
		var left = myPosition + dir * ai_range.min;
		var right = myPosition + dir * ai_range.max;
		
		Gizmos.color = Color.green;
		Gizmos.DrawLine(left, right);
		
		if (next) {
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(LeftEdge(), next.LeftEdge());
			Gizmos.DrawLine(RightEdge(), next.RightEdge());
		}
		
		Gizmos.color = new Color(0.7f, 1.0f, 0.7f);
		Gizmos.DrawCube(myTransform.position + Vector3.up * spawnOffset, new Vector3(0.05f, 0.05f, 0.05f));
	}
	
	public void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "Waypoint.tif");
	}
	
	public Vector3 LeftEdge() {
		// For example, with localScale.x of 10 and ai_range of -1..1, the edges lie 5 units to
		// either side of the centre.
		var dir = transform.TransformDirection(Vector3.right) * (transform.localScale.x * 0.5f);
		return transform.position + dir * ai_range.min;
	}
	
	public Vector3 RightEdge() {
		var dir = transform.TransformDirection(Vector3.right) * (transform.localScale.x * 0.5f);
		return transform.position + dir * ai_range.max;
	}
	
	public Vector3 GetOffsetedPosition(float drift) {
		// A drift of -1 gives the left edge, 1 the right edge and 0 the midpoint. Drift is
		// measured within ai_range, not within the full width.
		return Vector3.Lerp(LeftEdge(), RightEdge(), (drift + 1) / 2.0f);
	}
	
	//Locates next w/ raycasts.
	[ContextMenu("Auto-assign next waypoint")]
	public void AutoAssign() {
		// An existing assignment is left alone.
		if (next != null)
			return;
		
		//Cast forward
		var hit = new RaycastHit();
		
		// Only colliders on layer waypointLayer can be hit, and the ray starts at the centre of
		// this object's collider bounds.
		if (Physics.Raycast(transform.collider.bounds.center, transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, 1 << waypointLayer)) {
			var otherWaypoint = hit.transform.GetComponent(typeof(Waypoint));
			if (otherWaypoint && otherWaypoint != this) {
				next = (Waypoint)otherWaypoint;
				return;
			}
		}
		
		//Cast random vectors
		var maxTries = 50;
		for(var i = 0; i< maxTries; ++i) {
			var dir = transform.TransformDirection(Vector3.forward);
			// The blend factor is i/50, capped at 0.33. Rays start straight ahead and tilt toward
			// random directions: i = 16 gives 0.32, and from i = 17 the cap holds.
			dir = Vector3.Lerp(dir, UnityEngine.Random.onUnitSphere, Mathf.Min(i/(maxTries + (0.0f)), 0.33f));
			
			if (Physics.Raycast(transform.collider.bounds.center, dir, out hit, Mathf.Infinity, 1 << waypointLayer)) {
				var otherWaypoint = hit.transform.GetComponent(typeof(Waypoint));
				if (otherWaypoint && otherWaypoint != this) {
					next = (Waypoint)otherWaypoint;
					// If none of the 50 tries hits another waypoint, next stays null.
					break;
				}
			}
		}
	}
	
}
