/*
 * Drives the animation and sound of one food item through the Animator found in its children: a
 * sprout clip when it starts, a jiggle clip with a rustle sound when it is selected or unselected,
 * and an explosion clip before the object is destroyed when OnSpeedUpPath is called. Clip and
 * sound names come from static tables indexed by (int)Type. The random variant chosen in Start is
 * reused by the later calls, so sprout and jiggle come from the same 01 or 02 set. Mushrooms use
 * their own flat table and take their explosion clip and jiggle colour from the bunny type passed
 * in.
 */
using UnityEngine;

public class Eating : MonoBehaviour {
    public EATING_TYPE Type;
    public HOLE_TYPE HoldType;
    public bool LateDestroy;

    /// <summary>
    /// Rows are read by casting Type or a BUNNY_TYPE to int, so row order must follow those enum
    /// numberings; each row holds four interchangeable explosion clips picked at random.
    /// </summary>
    public static string[, ] BunnyExplosion = new string[4, 4] {
        {
            "carrot_explosion_01",
            "carrot_explosion_02",
            "carrot_explosion_03",
            "carrot_explosion_04"
        },
        {
            "lettuce_explosion_01",
            "lettuce_explosion_02",
            "lettuce_explosion_03",
            "lettuce_explosion_04"
        },
        {
            "squash_explosion_01",
            "squash_explosion_02",
            "squash_explosion_03",
            "squash_explosion_04"
        },
        {
            "flower_explosion_01",
            "flower_explosion_02",
            "flower_explosion_03",
            "flower_explosion_04"
        }

    };

    /// <summary>
    /// Columns 0 and 2 are the sprout clips of variants 01 and 02, and columns 1 and 3 their jiggle
    /// clips, which is why callers use RandomIndex * 2 for sprout and RandomIndex * 2 + 1 for
    /// jiggle.
    /// </summary>
    public static string[, ] BunnyAnim = new string[4, 4] {
        {
            "carrot_01_sprout",
            "carrot_01_jiggle",
            "carrot_02_sprout",
            "carrot_02_jiggle"
        },
        {
            "lettuce_01_sprout",
            "lettuce_01_jiggle",
            "lettuce_02_sprout",
            "lettuce_02_jiggle"
        },
        {
            "squash_01_sprout",
            "squash_01_jiggle",
            "squash_02_sprout",
            "squash_02_jiggle"
        },
        {
            "flower_01_sprout",
            "flower_01_jiggle",
            "flower_02_sprout",
            "flower_02_jiggle"
        }

    };

    /// <summary>
    /// Two blocks of six: index 0 or 6 is the sprout, the next entry the grey jiggle, and the
    /// following four are coloured jiggles chosen by bunny type; for example RandomIndex 1 with a
    /// bunny type casting to 0 gives 6 + 0 + 2 = 8, orange_mushroom_02_jiggle.
    /// </summary>
    public static string[] Mashroom_Anim = new string[12] {
        "grey_mushroom_01_sprout",
        "grey_mushroom_01_jiggle",
        "orange_mushroom_01_jiggle",
        "green_mushroom_01_jiggle",
        "yellow_mushroom_01_jiggle",
        "pink_mushroom_01_jiggle",
        "grey_mushroom_02_sprout",
        "grey_mushroom_02_jiggle",
        "orange_mushroom_02_jiggle",
        "green_mushroom_02_jiggle",
        "yellow_mushroom_02_jiggle",
        "pink_mushroom_02_jiggle"
    };

    /// <summary>
    /// Indexed by (int)Type with a random column from 0 to 4; the fifth row serves the mushroom
    /// case, so its position also depends on the EATING_TYPE numbering.
    /// </summary>
    public static string[, ] FoodRustleSoundName = new string[5, 5] {
        {
            "food_Carrot_rustle_01",
            "food_Carrot_rustle_02",
            "food_Carrot_rustle_03",
            "food_Carrot_rustle_04",
            "food_Carrot_rustle_05"
        },
        {
            "food_Lettuce_rustle_01",
            "food_Lettuce_rustle_02",
            "food_Lettuce_rustle_03",
            "food_Lettuce_rustle_04",
            "food_Lettuce_rustle_05"
        },
        {
            "food_Squash_rustle_01",
            "food_Squash_rustle_02",
            "food_Squash_rustle_03",
            "food_Squash_rustle_04",
            "food_Squash_rustle_05"
        },
        {
            "food_Flower_rustle_01",
            "food_Flower_rustle_02",
            "food_Flower_rustle_03",
            "food_Flower_rustle_04",
            "food_Flower_rustle_05"
        },
        {
            "food_Mushroom_rustle_01",
            "food_Mushroom_rustle_02",
            "food_Mushroom_rustle_03",
            "food_Mushroom_rustle_04",
            "food_Mushroom_rustle_05"
        }

    };
    /// <summary>
    /// Holds 0 or 1, because the int overload of Random.Range excludes its upper bound, and picks
    /// the 01 or 02 variant for the whole life of the item.
    /// </summary>
    private int RandomIndex;
    private Animator animator;
    // Use this for initialization
    void Start() {
        // The On* handlers use animator and RandomIndex, so they rely on Start having run first; a
        // Type outside the five listed cases plays nothing.
        animator = GetComponentInChildren<Animator>();
        RandomIndex = Random.Range(0, 2);
        switch (Type) {
            case EATING_TYPE.EATING_TYPE_CARROT:
            case EATING_TYPE.EATING_TYPE_LETTUCE:
            case EATING_TYPE.EATING_TYPE_SQUASH:
            case EATING_TYPE.EATING_TYPE_FLOWER:
                animator.Play(BunnyAnim[(int) Type, RandomIndex * 2]);
                break;
            case EATING_TYPE.EATING_TYPE_MUSHROOM:
                animator.Play(Mashroom_Anim[RandomIndex * 6]);
                break;
        }

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Picks one of four explosion clips, restarts it from its first frame on layer 0 and schedules
    /// destruction after the time Bunny.GetAnimTime reports for that clip, so the object remains
    /// until the explosion has played.
    /// </summary>
    public void OnSpeedUpPath(BUNNY_TYPE bunnyType) {
        int i = Random.Range(0, 4);
        switch (Type) {

            case EATING_TYPE.EATING_TYPE_CARROT:
            case EATING_TYPE.EATING_TYPE_LETTUCE:
            case EATING_TYPE.EATING_TYPE_SQUASH:
            case EATING_TYPE.EATING_TYPE_FLOWER: {
                    var fx = BunnyExplosion[(int) Type, i];
                    animator.Play(fx, 0, 0);
                    Destroy(gameObject, Bunny.GetAnimTime(animator, fx));
                }
                break;
            case EATING_TYPE.EATING_TYPE_MUSHROOM: {
                    // Mushrooms have no explosion row of their own, so the row comes from the
                    // bunny type instead of Type.
                    var fx = BunnyExplosion[(int) bunnyType, i];
                    animator.Play(fx, 0, 0);

                    Destroy(gameObject, Bunny.GetAnimTime(animator, fx));
                }
                break;
        }

    }
    public void OnSelectEating(BUNNY_TYPE buny_type) {

        switch (Type) {
            case EATING_TYPE.EATING_TYPE_CARROT:
            case EATING_TYPE.EATING_TYPE_LETTUCE:
            case EATING_TYPE.EATING_TYPE_SQUASH:
            case EATING_TYPE.EATING_TYPE_FLOWER:
                SoundManager.PlaySFX(FoodRustleSoundName[(int) Type, Random.Range(0, 5)]);
                animator.Play(BunnyAnim[(int) Type, RandomIndex * 2 + 1], 0, 0);
                break;
            case EATING_TYPE.EATING_TYPE_MUSHROOM:
                SoundManager.PlaySFX(FoodRustleSoundName[(int) Type, Random.Range(0, 5)]);
                // RandomIndex * 6 + 2 skips the sprout and grey jiggle of the chosen block, then
                // the bunny type picks the coloured jiggle.
                animator.Play(
                    Mashroom_Anim[RandomIndex * 6 +
                        (int) buny_type + 2], 0, 0);
                break;
        }
    }

    public void OnUnSelectEating(BUNNY_TYPE buny_type) {
        switch (Type) {

            case EATING_TYPE.EATING_TYPE_CARROT:
            case EATING_TYPE.EATING_TYPE_LETTUCE:
            case EATING_TYPE.EATING_TYPE_SQUASH:
            case EATING_TYPE.EATING_TYPE_FLOWER:
                SoundManager.PlaySFX(FoodRustleSoundName[(int) Type, Random.Range(0, 5)]);
                animator.Play(BunnyAnim[(int) Type, RandomIndex * 2 + 1], 0, 0);
                break;
            case EATING_TYPE.EATING_TYPE_MUSHROOM :
                SoundManager.PlaySFX(FoodRustleSoundName[(int) Type, Random.Range(0, 5)]);
                // Unselecting a mushroom returns it to the grey jiggle of its block.
                animator.Play(Mashroom_Anim[RandomIndex*6+1],0,0);
                break;
        }
    }
}
