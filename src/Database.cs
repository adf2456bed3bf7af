/*
 * Holds the game's data tables set up in the inspector (weapons, clothing, hats, glasses, enemy
 * and player stats, and one ammo pool per caliber) and exposes them through a static instance once
 * Init has run. Lookups go by list index, or by a linear scan on a name or ammo type that returns
 * null when nothing matches. Unlock flags and ammo counts are stored in PlayerPrefs under keys
 * built from the list name and the element's index, so the order of each list is part of the saved
 * format. Each ammo pool has two counters: Amount is the live value, and StartAmount is the
 * checkpoint that ResetAmmo rolls back to and SaveAmmo moves forward.
 */
using UnityEngine;
using System.Collections.Generic;

public class Database : MonoBehaviour
{
    public enum WeaponType
    {
        Pistol, Machinegun, Rifle, Bazooka
    }

    public enum AmmoType
    {
        mm10_9, mm7_7, gauge10, mm5_56, mm50, mm40, mm80, mm72, mm66
    }

    /// <summary>
    /// One reserve per ammo type. GetAmmo and GiveAmmo act only on the first entry whose ammoType
    /// matches, so a second entry of the same type is never reached.
    /// </summary>
    [System.Serializable]
    public class AmmoPool
    {
        public string Name;
        public string shopName;
        public AmmoType ammoType;
        public int Amount;
        public int StartAmount;
    }

    /// <summary>
    /// Assigned in Init rather than Awake, so anything that reads it before Init runs sees null.
    /// </summary>
    public static Database instance;
    public CharacterStats PlayerStats;
    public List<AmmoPool> ammoPool = new List<AmmoPool>();
    public List<Weapon> Weapons = new List<Weapon>();
    public List<CustomizeItem> Clothing = new List<CustomizeItem>();
    public List<CustomizeItem> Hats = new List<CustomizeItem>();
    public List<CustomizeItem> Glasses = new List<CustomizeItem>();
    public List<CharacterStats> Enemies = new List<CharacterStats>();

    [System.Serializable]
    public class Weapon
    {
        /// <summary>
        /// Copies the template's stats but starts the copy with a full clip and a full reserve.
        /// CurrentClip takes ClipSize and Ammo takes ammoLimit, so ClipSize 12 with ammoLimit 60
        /// gives 12 loaded and 60 spare, whatever the template held. Unlocked, the prices,
        /// DropChance, Weight and thisWeaponObject are not copied and keep their defaults.
        /// </summary>
        public Weapon(Weapon original) 
        { 
            Name = original.Name;
            DPS = original.DPS;
            Damage = original.Damage;
            Icon = original.Icon;
            WeaponType = original.WeaponType;
            WeaponObject = original.WeaponObject;
            myIndex = original.myIndex;
            Speed = original.Speed;
            AmmoPerShot = original.AmmoPerShot;
            ClipSize = original.ClipSize;
            CurrentClip = original.ClipSize;
            ammoType = original.ammoType;
            Ammo = original.ammoLimit;
            ammoLimit = original.ammoLimit;
            ReloadSpeed =original.ReloadSpeed;
            hitChance = original.hitChance;
            audio = original.audio;
            animation = original.animation;
            DamageStart = original.DamageStart;
            DamageUpgrade= original.DamageUpgrade;
            ClipSizeStart = original.ClipSizeStart;
            ClipSizeUpgrade = original.ClipSizeUpgrade;
            SpeedStart = original.SpeedStart; 
            SpeedUpgrade = original.SpeedUpgrade;
            ReloadTimeStart = original.ReloadTimeStart; 
            ReloadTimeUpgrade= original.ReloadTimeUpgrade;
        }

        public string Name;
        public float DPS;
        public float Damage;
        public Sprite Icon;
        public WeaponType WeaponType;
        public GameObject WeaponObject;

        /// <summary>
        /// Not serialized, and the copy constructor does not assign it, so it only ever holds an
        /// object set at runtime.
        /// </summary>
        [System.NonSerializedAttribute]public GameObject thisWeaponObject;

        public int myIndex;
        public float Speed;
        public int AmmoPerShot;
        public int ClipSize;
        public int CurrentClip;
        public AmmoType ammoType;
        public int Ammo;
        public int ammoLimit;
        public float ReloadSpeed;
        public int hitChance;
        public AudioSource audio;
        public AnimationClip animation;
        public bool Unlocked;
        public int SoftPrice;
        public int HardPrice;
        public float DropChance;
		public float Weight;
        public float DamageStart;
        public int DamageUpgrade;
        public float ClipSizeStart;
        public int ClipSizeUpgrade;
        public float SpeedStart;
        public int SpeedUpgrade;
        public float ReloadTimeStart; 
        public int ReloadTimeUpgrade;
    }

    [System.Serializable]
    public class CustomizeItem
    {
        public string Name;
        public bool Unlocked;
        public int SoftPrice;
        public int HardPrice;
    }

    [System.Serializable]
    public class CharacterStats
    {
        public string Name;
        public float Health;
        public float MaxHealth;
        public float MoveSpeed;
    }

	/// <summary>
	/// Publishes this object as instance, then reads saved unlocks and ammo. It has to run before
	/// anything reads Database.instance.
	/// </summary>
	public void Init()
    {
        instance = this;
        Load();
	}

    /// <summary>
    /// An index outside Weapons throws ArgumentOutOfRangeException, whereas the name overload
    /// returns null.
    /// </summary>
    public Weapon GetWeapon(int index)
    {
        return Weapons[index];
    }

    /// <summary>
    /// Returns the first weapon whose Name matches exactly, using ordinal, case-sensitive string
    /// equality, or null if none does.
    /// </summary>
    public Weapon GetWeapon(string name)
    {
        for (int i = 0; i < Weapons.Count; i++)
        {
            if (Weapons[i].Name == name)
            {
                return Weapons[i];
            }
        }

        return null;
    }

    public CharacterStats GetEnemy(int index)
    {
        return Enemies[index];
    }

    public CharacterStats GetPlayerStats()
    {
        return PlayerStats;
    }

    public AmmoPool GetAmmo(AmmoType type)
    {
        foreach (AmmoPool item in ammoPool)
        {
            if (item.ammoType == type)
                return item;
        }
        return null;
    }

    /// <summary>
    /// Adds the amount to the first pool of that type, then commits every pool's live Amount, so
    /// the gift survives a later ResetAmmo. A type with no pool is ignored without error.
    /// </summary>
    public void GiveAmmo(AmmoType ammo, int amount)
    {
        for (int i = 0; i < ammoPool.Count; i++)
        {
            if (ammoPool[i].ammoType == ammo)
            {
                ammoPool[i].Amount += amount;
                SaveAmmo();
                break;
            }
        }
    }

    /// <summary>
    /// Rolls every pool back to its last committed StartAmount, discarding whatever was gained or
    /// spent since the last SaveAmmo.
    /// </summary>
    public void ResetAmmo()
    {
        for (int i = 0; i < ammoPool.Count; i++)
        {
            ammoPool[i].Amount = ammoPool[i].StartAmount;
        }
    }

    /// <summary>
    /// Commits each pool's live Amount as its StartAmount in memory only. Nothing is written to
    /// PlayerPrefs here.
    /// </summary>
    public void SaveAmmo()
    {
        for (int i = 0; i < ammoPool.Count; i++)
        {
            ammoPool[i].StartAmount = ammoPool[i].Amount;
        }
    }

	/// <summary>
	/// Stores each unlock flag as 0 or 1 under keys such as Weapons3Unlocked, and each pool's
	/// StartAmount under ammoPoolNAmount. The ammo keys receive the amount committed before the
	/// final SaveAmmo call runs.
	/// </summary>
	public void Save()
	{
        for (int i = 0; i < Weapons.Count; i++)
        {
            PlayerPrefs.SetInt("Weapons" + i + "Unlocked", System.Convert.ToInt32(Weapons[i].Unlocked));
        }

        for (int i = 0; i < Clothing.Count; i++)
        {
            PlayerPrefs.SetInt("Clothing" + i + "Unlocked", System.Convert.ToInt32(Clothing[i].Unlocked));
        }

        for (int i = 0; i < Hats.Count; i++)
        {
            PlayerPrefs.SetInt("Hats" + i + "Unlocked", System.Convert.ToInt32(Hats[i].Unlocked));
        }

        for (int i = 0; i < Glasses.Count; i++)
        {
            PlayerPrefs.SetInt("Glasses" + i + "Unlocked", System.Convert.ToInt32(Glasses[i].Unlocked));
        }

        for (int i = 0; i < ammoPool.Count; i++)
        {
            PlayerPrefs.SetInt("ammoPool" + i + "Amount", ammoPool[i].StartAmount);
        }

        SaveAmmo();
    }

	/// <summary>
	/// Missing keys read as 0, meaning locked and empty. Afterwards the first entry of each list is
	/// forced unlocked and the first pool's StartAmount is always set to 50, so every list must
	/// hold at least one element. Amount is not touched here; the loaded values only become live
	/// after ResetAmmo.
	/// </summary>
	public void Load()
    {
        for (int i = 0; i < Weapons.Count; i++)
        {
            Weapons[i].Unlocked = System.Convert.ToBoolean(PlayerPrefs.GetInt("Weapons" + i + "Unlocked", 0));
        }
        Weapons[0].Unlocked = true;

        for (int i = 0; i < Clothing.Count; i++)
        {
            Clothing[i].Unlocked = System.Convert.ToBoolean(PlayerPrefs.GetInt("Clothing" + i + "Unlocked", 0));
        }
        Clothing[0].Unlocked = true;

        for (int i = 0; i < Hats.Count; i++)
        {
            Hats[i].Unlocked = System.Convert.ToBoolean(PlayerPrefs.GetInt("Hats" + i + "Unlocked", 0));
        }
        Hats[0].Unlocked = true;

        for (int i = 0; i < Glasses.Count; i++)
        {
            Glasses[i].Unlocked = System.Convert.ToBoolean(PlayerPrefs.GetInt("Glasses" + i + "Unlocked", 0));
        }
        Glasses[0].Unlocked = true;

        for (int i = 0; i < ammoPool.Count; i++)
        {
            ammoPool[i].StartAmount = PlayerPrefs.GetInt("ammoPool" + i + "Amount", 0);
        }
        ammoPool[0].StartAmount = 50;
    }
}
