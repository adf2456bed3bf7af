/*
 * Exercises game components with xUnit by advancing a simulated clock through Engine.Run and then
 * checking component state or the console text the components print. Each test class derives from
 * SceneTest, whose constructor clears the engine and PlayerPrefs before every test. Capture swaps
 * the process-wide Console.Out for the length of one action. Tests run one at a time, so one
 * test's redirected output and shared engine state cannot leak into another running alongside it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty scene, a clock at zero and no saved prefs.
/// </summary>
public abstract class SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each test method.
    /// </summary>
    protected SceneTest()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
    }

    /// <summary>What the action writes to standard output: Debug.Log, audio, bolts, analytics.</summary>
    protected static string Capture(Action action)
    {
        // The previous writer is kept so the finally block can put it back, even when an assertion
        // inside the action throws; otherwise later tests would write into a dead buffer.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        // This is reached only when the action finishes, because an exception skips the return and
        // goes to the caller.
        return output.ToString();
    }
}

public class ScriptTests : SceneTest
{
    [Fact]
    public void PlateauTurnsSpeedDegreesASecondAboutItsAxis()
    {
        Plateau plateau = new GameObject("Plateau").AddComponent<Plateau>();
        plateau.axis = Plateau.Axis.Y;
        plateau.speed = 90;

        Engine.Run(1);

        // One simulated second at 90 degrees a second gives 90 on Y. X stays 0, so only the chosen
        // axis turns.
        Assert.Equal(90, plateau.transform.localEulerAngles.y, 3);
        Assert.Equal(0, plateau.transform.localEulerAngles.x);
    }

    [Fact]
    public void FireWeaponShowsTheMuzzleForItsFlashAndNeedsAMuzzle()
    {
        GameObject muzzle = new GameObject("Muzzle");
        muzzle.SetActive(false);
        WeaponModel weapon = new GameObject("Weapon").AddComponent<WeaponModel>();

        // With no Muzzle assigned, firing must leave the unrelated muzzle object inactive.
        weapon.FireWeapon();
        Engine.Run(0.1f);
        Assert.False(muzzle.activeSelf);

        weapon.Muzzle = muzzle.transform;
        weapon.FireWeapon();
        Assert.True(muzzle.activeSelf);
        // The muzzle is still shown at 0.06 s and hidden by 0.1 s, so the flash ends somewhere in
        // between.
        Engine.Run(0.06f);
        Assert.True(muzzle.activeSelf);
        Engine.Run(0.04f);
        Assert.False(muzzle.activeSelf);
    }

    [Fact]
    public void LightningLiftsItsLightAlongTheCurveAfterEachInterval()
    {
        GameObject sky = new GameObject("Sky");
        sky.SetActive(false);
        Light light = sky.AddComponent<Light>();
        Lightning lightning = sky.AddComponent<Lightning>();
        lightning.targetLight = light;
        lightning.Interval = 2;
        lightning.Duration = 0.5f;
        lightning.endIntensity = 10;
        lightning.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        // The object is activated only after every field is set, so the component starts with this
        // configuration.
        sky.SetActive(true);

        Engine.Run(2);
        Assert.Equal(0, light.intensity);
        // At 0.28 s into a 0.5 s flash the curve position is 0.56, just past its peak of 1 at 0.5,
        // so intensity is close to endIntensity 10.
        Engine.Run(0.28f);
        Assert.InRange(light.intensity, 7, 10);
        Engine.Run(0.3f);
        float afterFlash = light.intensity;
        Assert.InRange(afterFlash, 0, 1.5f);
        // The light is unchanged at 4.38 s, so the next interval counts from the end of the flash
        // at 2.5 s, not its start. The next flash begins at 4.5 s, and 0.4 s more lands 0.28 s
        // into it, near the peak again.
        Engine.Run(1.8f);
        Assert.Equal(afterFlash, light.intensity);
        Engine.Run(0.4f);
        Assert.InRange(light.intensity, 7, 10);

        // Deactivated mid-flash, which stops the flash: once active again it flashes after the interval.
        sky.SetActive(false);
        sky.SetActive(true);
        // The 2.58 s is the interval of 2 plus 0.58, which is past the 0.5 duration, so the new
        // flash is already over.
        Engine.Run(2.58f);
        Assert.InRange(light.intensity, 0, 1.5f);
    }

    [Fact]
    public void LightningTweenedFlashesThundersOnlyAfterLongFlashesAndCallsABolt()
    {
        bool sawThunder = false, sawSilence = false;
        // The test needs at least one flash that thunders and one that stays silent across the 40
        // trials.
        for (int trial = 0; trial < 40; trial++)
        {
            // The constructor resets the engine only once per test, so each trial clears it again.
            Engine.Reset();
            GameObject sky = new GameObject("Sky");
            Light light = sky.AddComponent<Light>();
            sky.AddComponent<AudioSource>();
            LightningTweened strikes = sky.AddComponent<LightningTweened>();
            strikes.MaxTimeTrigger = 1e6f; // no second strike within the trial
            strikes.SoundClips = new[] { new AudioClip { name = "Thunder1" }, new AudioClip { name = "Thunder2" } };
            strikes.LightningVisual = new[] { new GameObject("Bolt").AddComponent<LightningBoltPrefabScriptBase>() };

            int tweenFrames = 0;
            string log = Capture(() =>
            {
                // Step one frame at a time until the strike first lights the light.
                while (light.intensity == 0)
                    Engine.Run(Engine.FrameTime);
                Assert.Equal(strikes.StartIntensity, light.intensity);
                // Every frame must lower the intensity strictly until it reaches zero, and
                // tweenFrames counts those frames.
                for (float last = light.intensity; light.intensity > 0; last = light.intensity, tweenFrames++)
                {
                    Engine.Run(Engine.FrameTime);
                    Assert.True(light.intensity < last);
                }
                // One more second lets any output produced after the flash reach the captured log.
                Engine.Run(1);
            });

            // Each strike must print exactly one line for the single bolt it was given.
            Assert.Single(log.Split('\n'), line => line.StartsWith("Lightning bolt: Bolt"));
            bool thunder = log.Contains("Sky plays Thunder");
            // The flash lasted more than (tweenFrames - 1) frames and at most tweenFrames.
            if ((tweenFrames - 1) * Engine.FrameTime > 0.3f)
            {
                Assert.True(thunder, "a long flash was silent");
                sawThunder = true;
            }
            else if (tweenFrames * Engine.FrameTime < 0.3f)
            {
                Assert.False(thunder, "a short flash thundered");
                sawSilence = true;
            }
        }
        Assert.True(sawThunder && sawSilence);
    }
}

public class DatabaseTests : SceneTest
{
    /// <summary>
    /// Builds three weapons whose constructors are skipped, so only Name is set. It adds two mm5_56
    /// pools to test first-of-type lookup, with the third pool starting at 0.
    /// </summary>
    private static Database NewDatabase()
    {
        Database database = new GameObject("Database").AddComponent<Database>();
        foreach (string name in new[] { "Pistol", "Rifle", "Bazooka" })
        {
            // GetUninitializedObject runs no constructor and no field initializers, so every field
            // except Name keeps its default.
            Database.Weapon weapon = (Database.Weapon)RuntimeHelpers.GetUninitializedObject(typeof(Database.Weapon));
            weapon.Name = name;
            database.Weapons.Add(weapon);
        }
        database.ammoPool.Add(new Database.AmmoPool { ammoType = Database.AmmoType.mm10_9, Amount = 7 });
        database.ammoPool.Add(new Database.AmmoPool { ammoType = Database.AmmoType.mm5_56, Amount = 7 });
        database.ammoPool.Add(new Database.AmmoPool { ammoType = Database.AmmoType.mm5_56 });
        database.Clothing.Add(new Database.CustomizeItem());
        database.Clothing.Add(new Database.CustomizeItem());
        database.Hats.Add(new Database.CustomizeItem());
        database.Glasses.Add(new Database.CustomizeItem());
        return database;
    }

    [Fact]
    public void InitLoadsSavedUnlocksAndAmmoAndSaveRestoresThem()
    {
        // Saved amounts are keyed by pool index. Pool 2 has no key and loads 0.
        PlayerPrefs.SetInt("ammoPool0Amount", 10);
        PlayerPrefs.SetInt("ammoPool1Amount", 30);
        Database database = NewDatabase();
        database.Init();

        Assert.Same(database, Database.instance);
        // By default only the first weapon and the first item of each customization list are
        // unlocked.
        Assert.Equal(new[] { true, false, false }, database.Weapons.ConvertAll(w => w.Unlocked));
        Assert.True(database.Clothing[0].Unlocked && database.Hats[0].Unlocked && database.Glasses[0].Unlocked);
        Assert.False(database.Clothing[1].Unlocked);
        Assert.Equal(new[] { 50, 30, 0 }, database.ammoPool.ConvertAll(p => p.StartAmount));

        database.Weapons[2].Unlocked = true;
        database.Clothing[1].Unlocked = true;
        // The 5 goes onto the pool's current Amount of 7, not the loaded 30, so 12 becomes the
        // committed value.
        database.GiveAmmo(Database.AmmoType.mm5_56, 5);
        database.ammoPool[1].Amount = 1; // spent, not committed: Save keeps the committed 12
        database.Save();

        // A fresh database with no changes reads back only what Save wrote to PlayerPrefs.
        Database reloaded = NewDatabase();
        reloaded.Init();
        Assert.Equal(new[] { true, false, true }, reloaded.Weapons.ConvertAll(w => w.Unlocked));
        Assert.True(reloaded.Clothing[1].Unlocked);
        Assert.Equal(new[] { 50, 12, 0 }, reloaded.ammoPool.ConvertAll(p => p.StartAmount));
    }

    [Fact]
    public void GetWeaponFindsByIndexAndNameAndACopyStartsFull()
    {
        Database database = NewDatabase();
        database.Init();
        Database.Weapon rifle = database.Weapons[1];
        rifle.ClipSize = 30;
        rifle.CurrentClip = 2;
        rifle.ammoLimit = 90;
        rifle.Ammo = 4;
        rifle.Unlocked = true;

        Assert.Same(rifle, database.GetWeapon(1));
        Assert.Same(rifle, database.GetWeapon("Rifle"));
        Assert.Null(database.GetWeapon("Knife"));
        // Index 3 is past the three weapons and throws, while an unknown name returns null
        // instead.
        Assert.Throws<ArgumentOutOfRangeException>(() => database.GetWeapon(3));

        // The copy keeps Name, fills CurrentClip to ClipSize 30 and Ammo to ammoLimit 90, and
        // starts locked.
        Database.Weapon copy = new Database.Weapon(rifle);
        Assert.Equal("Rifle", copy.Name);
        Assert.Equal(30, copy.CurrentClip);
        Assert.Equal(90, copy.Ammo);
        Assert.False(copy.Unlocked);
    }

    [Fact]
    public void AmmoIsGivenToTheFirstPoolOfItsTypeAndResetsToWhatWasLastCommitted()
    {
        Database database = NewDatabase();
        database.Init();
        // This returns pool 1, the first mm5_56 pool.
        Database.AmmoPool pool = database.GetAmmo(Database.AmmoType.mm5_56);

        database.GiveAmmo(Database.AmmoType.mm5_56, 5);
        Assert.Equal(12, pool.Amount);
        Assert.Equal(12, pool.StartAmount);
        // The second mm5_56 pool receives nothing.
        Assert.Equal(0, database.ammoPool[2].Amount);

        pool.Amount -= 10;
        // ResetAmmo puts Amount back to the committed 12, undoing the 10 spent.
        database.ResetAmmo();
        Assert.Equal(12, pool.Amount);

        pool.Amount -= 10;
        // SaveAmmo commits the current 2 as StartAmount, so the following reset keeps 2.
        database.SaveAmmo();
        database.ResetAmmo();
        Assert.Equal(2, pool.Amount);
        Assert.Equal(2, pool.StartAmount);
    }
}
