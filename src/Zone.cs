/*
 * At Awake, collects the Zoneite objects whose positions lie inside a box given by this
 * transform's position, rotation and scale. Activate and Deactivate keep a reference count on each
 * one, so overlapping zones call OnActivatedZone only on the first activation and
 * OnDeactivatedZone only when the count returns to zero.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Zone : MonoBehaviour {
	
	private Zoneite[] zoneites;
	private Transform myTransform;
	
	public void Awake() {
		myTransform = transform;
		
		var allZoneites = (Zoneite[])FindObjectsOfType(typeof(Zoneite));
		var zoneitesInZone = new System.Collections.ArrayList();
		
		//Filter Zoneites outside of Zone
		var scale = myTransform.localScale;
		// The box is centred at the origin with size equal to localScale, so the test runs in the
		// zone's local axes with half-extents of scale / 2.
		var bounds = new Bounds(Vector3.zero, scale);
		var position = myTransform.position;
		var localized = Vector3.zero;
		
		for (var i = 0; i < allZoneites.Length; i++) {
			// The offset is rotated into local axes without unscaling. For example, with a scale z
			// of 10, a point 3 units forward is inside and a point 6 units forward is not.
			localized = myTransform.InverseTransformDirection(allZoneites[i].transform.position - position);
			if (bounds.Contains(localized))
				zoneitesInZone.Add(allZoneites[i]);
		}
		
		// The ParticleZoneite and RendererZoneite types are queried separately and added to the
		// same list.
		allZoneites = (Zoneite[])FindObjectsOfType(typeof(ParticleZoneite));
		for (var i = 0; i < allZoneites.Length; i++) {
			localized = myTransform.InverseTransformDirection(allZoneites[i].transform.position - position);
			if (bounds.Contains(localized))
				zoneitesInZone.Add(allZoneites[i]);
		}
		
		allZoneites = (Zoneite[])FindObjectsOfType(typeof(RendererZoneite));
		for (var i = 0; i < allZoneites.Length; i++) {
			localized = myTransform.InverseTransformDirection(allZoneites[i].transform.position - position);
			if (bounds.Contains(localized))
				zoneitesInZone.Add(allZoneites[i]);
		}
		
		zoneites = (Zoneite[])zoneitesInZone.ToArray(typeof(Zoneite));
	}
	
	public void Activate() {
		for (var i = 0; i < zoneites.Length; i++) {
			zoneites[i].refCount++;
			// Only the change from 0 to 1 activates.
			if (zoneites[i].refCount == 1)
				zoneites[i].OnActivatedZone();
		}
	}
	
	public void Deactivate() {
		for (var i = 0; i < zoneites.Length; i++) {
			zoneites[i].refCount--;
			// Only the change from 1 to 0 deactivates, so a zone still active elsewhere keeps the
			// object on.
			if (zoneites[i].refCount == 0)
				zoneites[i].OnDeactivatedZone();
		}
	}
}
