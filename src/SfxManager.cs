/*
 * Plays one-shot sound effects chosen by a Type value. PlaySFXAt picks the clip and the distance
 * range for that type in a switch and stores them in shared fields. PlayClipAt then takes a pooled
 * GameObject for that type, or makes a new one, configures its AudioSource and plays it. A
 * RecycleSFX coroutine hides the object once the clip length has passed and appends it to its
 * type's list, so later calls of the same type reuse it. Awake must run before any play call,
 * because it builds the per-type lists that recycling indexes into.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SfxManager : Singleton<SfxManager> {

    public enum Type {
        Crash,
        BigCrash,
        Explosion,
        GargantuaExplosion,
        FenceExplosion,
        Cash,
        SMG,
        Shotgun,
        Flamethrower,
        Sniper,
        Laser,
        RPG,
        Smoke,
        Nitro,
        Emp,
        Mines,
        Oil,
        Spikes,
        Nitroglycerin,
        Fallout,
        Fiftycal,
        Waterlauncher,
        Oneofivemm,
        Gatling,
        EngineStart,
        BustedWasted,
        Tada,
        Button,
        ItemSelect,
        Page,
        Click,
        Switch,
        SkullAlert,
        SlotStart,
        SlotReelStop,
        SlotSkullFlame,
        SlotPresentZoomIn,
        SlotPresentExplosion
    }


    /// <summary>
    /// Holds idle sound objects per type, and Awake adds a list for every one of the 38 Type
    /// values, so a lookup by a declared type always finds a key. Objects leave a list while
    /// playing and are appended again when recycled.
    /// </summary>
    public Dictionary<Type, List<GameObject>> sfxPoolObj = new Dictionary<Type, List<GameObject>>();

    /// <summary>
    /// Array fields are picked from at random on each call, so each must hold at least one clip:
    /// Random.Range(0, 0) returns 0, and indexing an empty array then throws.
    /// </summary>
    public AudioClip[] crashes;
    public AudioClip[] bigCrashes;
    public AudioClip[] explosions;
    public AudioClip gargantuaExplosion;
    public AudioClip[] fenceExplosion;
    public AudioClip cash;
    public AudioClip[] smg;
    public AudioClip shotgun;
    public AudioClip flamethrower;
    public AudioClip sniper;
    public AudioClip laser;
    public AudioClip RPG;
    public AudioClip smoke;
    public AudioClip nitro;
    public AudioClip emp;
    public AudioClip mines;
    public AudioClip oil;
    public AudioClip spikes;
    public AudioClip nytroglycerin;
    public AudioClip fallout;
    public AudioClip fiftycal;
    public AudioClip waterlauncher;
    public AudioClip oneofivemm;
    public AudioClip gatling;
    public AudioClip engineStart;
    public AudioClip bustedWasted;
    public AudioClip tada;

    public AudioClip button;
    public AudioClip GUIItemSelect;
    public AudioClip GUIPage;
    public AudioClip GUIClick;
    public AudioClip GUISwitch;

    public AudioClip HUDSkullAlert;

    public AudioClip slotStart;
    public AudioClip slotReelStop;
    public AudioClip slotSkullFlame;

    public AudioClip slotPresentZoomIn;
    public AudioClip slotPresentExplosion;

    public AudioSource radioactiveArea;



    /// <summary>
    /// Static, so every SfxManager shares one parent for pooled objects; it is created only when
    /// none exists.
    /// </summary>
    static Transform poolParent;

    /// <summary>
    /// Scratch values written by PlaySFXAt and read by PlayClipAt. A type whose case sets no
    /// distances (Cash, EngineStart, BustedWasted, Tada and the GUI, HUD and slot types) plays with
    /// whatever minDistance and maxDistance the previous call left.
    /// </summary>
    AudioClip sfx;
    int minDistance, maxDistance;

    protected void Awake() {
        _instance = this;

        if (poolParent == null) {
            poolParent = new GameObject("SfxPoolParent").transform;
        }

        // Dictionary.Add throws on a key that is already present, so this block can run only once
        // per instance. A new Type value needs its own Add line here, or the indexer in RecycleSFX
        // will throw for it.
        sfxPoolObj.Add(Type.Crash, new List<GameObject>());
        sfxPoolObj.Add(Type.BigCrash, new List<GameObject>());
        sfxPoolObj.Add(Type.Explosion, new List<GameObject>());
        sfxPoolObj.Add(Type.GargantuaExplosion, new List<GameObject>());
        sfxPoolObj.Add(Type.FenceExplosion, new List<GameObject>());
        sfxPoolObj.Add(Type.Cash, new List<GameObject>());
        sfxPoolObj.Add(Type.SMG, new List<GameObject>());
        sfxPoolObj.Add(Type.Shotgun, new List<GameObject>());
        sfxPoolObj.Add(Type.Flamethrower, new List<GameObject>());
        sfxPoolObj.Add(Type.Sniper, new List<GameObject>());
        sfxPoolObj.Add(Type.Laser, new List<GameObject>());
        sfxPoolObj.Add(Type.RPG, new List<GameObject>());
        sfxPoolObj.Add(Type.Smoke, new List<GameObject>());
        sfxPoolObj.Add(Type.Nitro, new List<GameObject>());
        sfxPoolObj.Add(Type.Emp, new List<GameObject>());
        sfxPoolObj.Add(Type.Mines, new List<GameObject>());
        sfxPoolObj.Add(Type.Oil, new List<GameObject>());
        sfxPoolObj.Add(Type.Spikes, new List<GameObject>());
        sfxPoolObj.Add(Type.Nitroglycerin, new List<GameObject>());
        sfxPoolObj.Add(Type.Fallout, new List<GameObject>());
        sfxPoolObj.Add(Type.Fiftycal, new List<GameObject>());
        sfxPoolObj.Add(Type.Waterlauncher, new List<GameObject>());
        sfxPoolObj.Add(Type.Oneofivemm, new List<GameObject>());
        sfxPoolObj.Add(Type.Gatling, new List<GameObject>());
        sfxPoolObj.Add(Type.EngineStart, new List<GameObject>());
        sfxPoolObj.Add(Type.BustedWasted, new List<GameObject>());
        sfxPoolObj.Add(Type.Tada, new List<GameObject>());

        sfxPoolObj.Add(Type.Button, new List<GameObject>());

        sfxPoolObj.Add(Type.ItemSelect, new List<GameObject>());
        sfxPoolObj.Add(Type.Page, new List<GameObject>());
        sfxPoolObj.Add(Type.Click, new List<GameObject>());
        sfxPoolObj.Add(Type.Switch, new List<GameObject>());

        sfxPoolObj.Add(Type.SkullAlert, new List<GameObject>());

        sfxPoolObj.Add(Type.SlotStart, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotReelStop, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotSkullFlame, new List<GameObject>());

        sfxPoolObj.Add(Type.SlotPresentZoomIn, new List<GameObject>());
        sfxPoolObj.Add(Type.SlotPresentExplosion, new List<GameObject>());

    }

    /// <summary>
    /// Fills sfx, minDistance and maxDistance from the switch and then hands off to PlayClipAt. The
    /// vol argument and the optional pitch are set on the returned source after it has already
    /// started playing.
    /// </summary>
    public void PlaySFXAt(Type type, float vol = 1f, Vector3 pos = default, bool isEverywhere = false, bool variablePitch = false) {

        switch (type) {
            case Type.Crash:
                minDistance = 17;
                maxDistance = 100;

                // Random.Range with int bounds excludes the upper bound, so with 3 crash clips the
                // index is 0, 1 or 2, each equally likely.
                sfx = crashes[Random.Range(0, crashes.Length)];
                break;
            case Type.BigCrash:
                minDistance = 17;
                maxDistance = 100;

                sfx = bigCrashes[Random.Range(0, bigCrashes.Length)];
                break;

            case Type.Explosion:
                minDistance = 40;
                maxDistance = 80;

                sfx = explosions[Random.Range(0, explosions.Length)];
                break;

            // With the linear rolloff set in PlayClipAt, this sound plays at full volume within 80
            // units and fades to silence at 200. At 140 units it is at about half volume.
            case Type.GargantuaExplosion:
                minDistance = 80;
                maxDistance = 200;

                sfx = gargantuaExplosion;
                break;

            case Type.FenceExplosion:
                minDistance = 20;
                maxDistance = 80;

                sfx = fenceExplosion[Random.Range(0, fenceExplosion.Length)];
                break;

            case Type.Cash: {
                    sfx = cash;
                    break;
                }
            case Type.SMG: {
                    minDistance = 40;
                    maxDistance = 200;

                    sfx = smg[Random.Range(0, smg.Length)];
                    break;
                }
            case Type.Shotgun: {
                    minDistance = 40;
                    maxDistance = 200;

                    sfx = shotgun;
                    break;
                }
            case Type.Flamethrower: {
                    minDistance = 65;
                    maxDistance = 200;

                    sfx = flamethrower;
                    break;
                }
            case Type.Sniper: {
                    minDistance = 40;
                    maxDistance = 200;

                    sfx = sniper;
                    break;
                }
            case Type.Laser: {
                    minDistance = 40;
                    maxDistance = 200;

                    sfx = laser;
                    break;
                }
            case Type.RPG: {
                    minDistance = 20;
                    maxDistance = 300;

                    sfx = RPG;
                    break;
                }
            case Type.Fiftycal: {
                    minDistance = 20;
                    maxDistance = 300;

                    sfx = fiftycal;
                    break;
                }
            case Type.Waterlauncher: {
                    minDistance = 20;
                    maxDistance = 300;

                    sfx = waterlauncher;
                    break;
                }
            case Type.Oneofivemm: {
                    minDistance = 20;
                    maxDistance = 300;

                    sfx = oneofivemm;
                    break;
                }
            case Type.Gatling: {
                    minDistance = 20;
                    maxDistance = 300;

                    sfx = gatling;
                    break;
                }
            case Type.Smoke: {
                    minDistance = 40;
                    maxDistance = 300;

                    sfx = smoke;
                    break;
                }

            case Type.Mines: {
                    minDistance = 40;
                    maxDistance = 300;

                    sfx = mines;
                    break;
                }
            case Type.Oil: {
                    minDistance = 40;
                    maxDistance = 300;

                    sfx = oil;
                    break;
                }
            case Type.Spikes: {
                    minDistance = 40;
                    maxDistance = 300;

                    sfx = spikes;
                    break;
                }
            case Type.Nitroglycerin: {
                    minDistance = 40;
                    maxDistance = 300;

                    sfx = nytroglycerin;
                    break;
                }
            case Type.Fallout: {
                    minDistance = 40;
                    maxDistance = 300;

                    sfx = fallout;
                    break;
                }
            case Type.Nitro: {
                    minDistance = 40;
                    maxDistance = 200;

                    sfx = nitro;
                    break;
                }

            case Type.Emp: {
                    minDistance = 40;
                    maxDistance = 200;

                    sfx = emp;
                    break;
                }
            case Type.EngineStart: {
                    sfx = engineStart;
                    break;
                }
            case Type.BustedWasted: {
                    sfx = bustedWasted;
                    break;
                }
            case Type.Tada: {
                    sfx = tada;
                    break;
                }
            case Type.Button: {
                    sfx = button;
                    break;
                }
            case Type.ItemSelect: {
                    sfx = GUIItemSelect;
                    break;
                }
            case Type.Page: {
                    sfx = GUIPage;
                    break;
                }
            case Type.Click: {
                    sfx = GUIClick;
                    break;
                }
            case Type.Switch: {
                    sfx = GUISwitch;
                    break;
                }
            case Type.SkullAlert: {
                    sfx = HUDSkullAlert;
                    break;
                }
            case Type.SlotStart: {
                    sfx = slotStart;
                    break;
                }
            case Type.SlotReelStop: {
                    sfx = slotReelStop;
                    break;
                }
            case Type.SlotSkullFlame: {
                    sfx = slotSkullFlame;
                    break;
                }

            case Type.SlotPresentZoomIn: {
                    sfx = slotPresentZoomIn;
                    break;
                }
            case Type.SlotPresentExplosion: {
                    sfx = slotPresentExplosion;
                    break;
                }




        }

        // PlayClipAt receives minDistance as an argument but reads maxDistance from the field;
        // both hold the values chosen above.
        AudioSource source = PlayClipAt(sfx, pos, isEverywhere, minDistance, type);
        source.volume = vol;
        if (variablePitch) {
            // Float Random.Range includes both ends, so the pitch lands anywhere from 0.9 to 1.1,
            // which shifts speed and tone by up to ten percent.
            source.pitch = Random.Range(0.9f, 1.1f);
        }
    }





    AudioSource aSource;

    GameObject requestedSfx;
    GameObject sfxObject;

    /// <summary>
    /// Returns the AudioSource, which is already playing clip. A pooled object is reused when the
    /// type's list has one. Otherwise a new TempAudio object is made under poolParent, and it joins
    /// the pool only after its first recycle. Each pool therefore grows to the largest number of
    /// same-type sounds that have played at once.
    /// </summary>
    AudioSource PlayClipAt(AudioClip clip, Vector3 pos, bool everywhere, int minDistance, Type type) {

        GameObject requestedSfx = GetSFXFromPool(type);

        if (requestedSfx == null) {
            // create the temp object
            sfxObject = new GameObject("TempAudio");
            sfxObject.transform.parent = poolParent;
            // set its position
            sfxObject.transform.position = pos;
            // add an audio source
            aSource = sfxObject.AddComponent<AudioSource>();
            aSource.clip = clip;
        }
        else {
            sfxObject = requestedSfx;
            // Recycled objects were hidden by RecycleSFX, so they must be made active again before
            // Play can sound.
            sfxObject.SetActive(true);
            sfxObject.transform.position = pos;
            aSource = requestedSfx.GetComponent<AudioSource>();
            aSource.clip = clip;
        }

        // A spatialBlend of 0 makes the source fully 2D, so it is heard at the same level wherever
        // the listener is. A value of 1 makes it fully 3D, so pos and the distance range decide
        // its loudness.
        if (everywhere) {
            aSource.spatialBlend = 0;
        }
        else {
            aSource.spatialBlend = 1;
        }

        aSource.rolloffMode = AudioRolloffMode.Linear;
        aSource.minDistance = minDistance;
        aSource.maxDistance = maxDistance;

        // Sounds requested while the Result screen is current still play and recycle as usual,
        // only muted. The flag is written on every call, so a reused source does not stay muted.
        if (Singleton<ScreenManager>.Instance.currentScreen.screenType == GameScreens.Result) {
            aSource.mute = true;
        }
        else {
            aSource.mute = false;
        }

        aSource.Play();

        // The wait reads clip.length, so clip must be assigned for the requested type.
        // WaitForSeconds counts scaled time, so a slowed time scale delays reuse.
        StartCoroutine(RecycleSFX(sfxObject, type, clip.length));

        return aSource;
    }

    /// <summary>
    /// Takes the front item, and RecycleSFX appends at the back, so the object that has been idle
    /// longest is reused first. Returns null when the list is empty or the type has no key.
    /// </summary>
    GameObject GetSFXFromPool(Type type) {
        if (sfxPoolObj.ContainsKey(type)) {
            if (sfxPoolObj[type].Count > 0) {
                requestedSfx = sfxPoolObj[type][0];
                sfxPoolObj[type].RemoveAt(0);
                return requestedSfx;
            }
            else {
                return null;
            }
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// After the wait the object is hidden and put back in its type's list rather than destroyed,
    /// so it stays under poolParent for reuse.
    /// </summary>
    IEnumerator RecycleSFX(GameObject soundObject, Type type, float lenght) {
        yield return new WaitForSeconds(lenght);
        soundObject.SetActive(false);
        sfxPoolObj[type].Add(soundObject);
    }

}
