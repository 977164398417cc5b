/*
 * Makes a separate copy of seven kinds of game object, one explicit ITypeUtility implementation
 * for each kind. The MapTerrain, Pet and UIObject versions clone the source GameObject, parent the
 * clone under the source's parent object and place it at the source's Position. The MapBlock,
 * MapItem and MapEnemy versions hand the source's object and fields to the new object's Set and
 * return null when Set fails. The GameSound version builds a fresh GameObject with its own
 * AudioSource. CircularObjectPool gets these through a cast of a TypeUtility instance and calls
 * them when it pushes a duplicate.
 */
using System;

public partial class TypeUtility : ITypeUtility<MapTerrain>, ITypeUtility<MapBlock>, ITypeUtility<MapItem>, ITypeUtility<MapEnemy>, ITypeUtility<Pet>, ITypeUtility<UIObject>, ITypeUtility<JellyBubble.GameSound>
{
	public TypeUtility() {}
	
	MapTerrain ITypeUtility<MapTerrain>.DuplicateFrom(MapTerrain mt)
    {
		MapTerrain newMt = new MapTerrain();
		
		newMt.Object = UnityEngine.Object.Instantiate(mt.Object) as UnityEngine.GameObject;
		newMt.Object.transform.parent = mt.Parent.Object.transform;
		newMt.Object.transform.localPosition = mt.Position.Vec;
		
		newMt.Type = mt.Type;
		
		return newMt;
	}
	
	MapBlock ITypeUtility<MapBlock>.DuplicateFrom(MapBlock mb)
    {
		MapBlock newMb = new MapBlock();
		// Only a true result from Set yields an object, and the copy is deactivated before it is
		// returned. A false result returns null, so the pool stores null as its copy.
		if ( newMb.Set(mb.Object, mb.Type, mb.Position, mb.BlockSize, mb.Parent) ) {
			newMb.Object.SetActive(false);
			return newMb;
		}
		else
			return null;
	}
	
	MapItem ITypeUtility<MapItem>.DuplicateFrom(MapItem mi)
    {
		MapItem newMi = new MapItem();
		// Passes 1.0f in the slot where the MapBlock copy passes the source's BlockSize.
		if ( newMi.Set(mi.Object, mi.Type, mi.Position, 1.0f, mi.Parent) ) {
			newMi.NumLine = mi.NumLine;
			float add = 0.0f;
			uint attract = 0;
			// GetReward and SetReward are called once with a float and once with a uint. Each
			// value is copied only when the source's getter returns true.
			if ( mi.GetReward(ref add) )	newMi.SetReward(add);
			if ( mi.GetReward(ref attract) )	newMi.SetReward(attract);
			return newMi;
		}
		else
			return null;
	}
	
	MapEnemy ITypeUtility<MapEnemy>.DuplicateFrom(MapEnemy me)
    {
		MapEnemy newMe = new MapEnemy();
		if ( newMe.Set(me.Object, me.Type, me.Position, 1.0f, me.Parent) ) {
			float d = 0.0f;
			// The same local d is reused for both reads, and each property is set only when its
			// getter returns true.
			if ( me.GetDamage(ref d) ) newMe.AttackDamage = d;
			if ( me.GetDefence(ref d) )	newMe.Defence = d;
			return newMe;
		}
		else
			return null;
	}
	
	Pet ITypeUtility<Pet>.DuplicateFrom(Pet pet)
    {
		Pet newPet = new Pet();
		
		newPet.Object = UnityEngine.Object.Instantiate(pet.Object) as UnityEngine.GameObject;
		newPet.Object.transform.parent = pet.Parent.Object.transform;
		newPet.Object.transform.localPosition = pet.Position.Vec;
		
		newPet.Type = pet.Type;
		
		return newPet;
	}
	
	UIObject ITypeUtility<UIObject>.DuplicateFrom(UIObject uiObj)
    {
		UIObject newUiObj = new UIObject();
		
		newUiObj.Object = UnityEngine.Object.Instantiate(uiObj.Object) as UnityEngine.GameObject;
		newUiObj.Object.transform.parent = uiObj.Parent.Object.transform;
		newUiObj.Object.transform.localPosition = uiObj.Position.Vec;
		
		newUiObj.Type = uiObj.Type;
		
		return newUiObj;
	}
	
	JellyBubble.GameSound ITypeUtility<JellyBubble.GameSound>.DuplicateFrom(JellyBubble.GameSound gs)
    {
		JellyBubble.GameSound newGs = new JellyBubble.GameSound();
		
		// The copy's own Position is zeroed, but its GameObject is placed at the source's position
		// and is given no parent.
		newGs.Position.Set(0.0f, 0.0f, 0.0f);
		newGs.Object = new UnityEngine.GameObject();
		newGs.Object.transform.localPosition = gs.Position.Vec;
		newGs.Type = gs.Type;
		newGs.FxType = gs.FxType;
        UnityEngine.Object.DontDestroyOnLoad(newGs.Object);
		// Copies only the clip, the min and max distance, the volume and the pitch from the
		// source's AudioSource into a newly added one.
		UnityEngine.AudioSource soundSource = gs.Object.GetComponent(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource;
		newGs.GameAudio = newGs.Object.AddComponent(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource;
		newGs.GameAudio.clip = soundSource.clip;
		newGs.GameAudio.minDistance = soundSource.minDistance;
		newGs.GameAudio.maxDistance = soundSource.maxDistance;
		newGs.GameAudio.volume=soundSource.volume;
		newGs.GameAudio.pitch=soundSource.pitch;
		
		return newGs;
	}
}

// EOF
