/*
 * Drives one bunny piece on the board: random idle clips while it stands still, and a coroutine
 * walk along a selected chain of tiles that eats food and ends in a hole. At a base hole the bunny
 * is removed; at any other hole it comes out of another hole of the same kind. StartMove must run
 * first, since it stores the GamePanel that every later step reports to. SpeedUpMove then stops
 * the walk and either finishes it at once through SpeedUpEating or jumps straight to EnterHole.
 * The walk shares its state through fields: IsMoveing, the saved hole type, position and
 * direction, and the two coroutine handles. Clip and sound names come from static tables whose
 * rows are chosen by bunny type and whose columns are chosen by direction, tile kind or a random
 * variant.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ApiFun;

public class Bunny : MonoBehaviour
{
    /// <summary>
    /// Row index into every static name table, so its integer value must stay within 0–3;
    /// IdleAnimation and TellFood read it directly, while the walk coroutines copy it into
    /// bunnyType.
    /// </summary>
    public BUNNY_TYPE Type;
    /// <summary>
    /// Eated becomes true the first time a walk consumes a non-empty tile and is never cleared
    /// here. IsPause is only polled by the coroutines after each timed wait, so a pause holds the
    /// bunny at its next checkpoint rather than mid-step.
    /// </summary>
    public bool Eated = false, IsPause = false;
    private Animator animator;
    /// <summary>
    /// Kept so StopIdleAnimation can stop exactly the idle loop started in Start.
    /// </summary>
    public IEnumerator IdleAnimationIEnum;
    /// <summary>
    /// Handle of the running StartEating walk, so SpeedUpMove can stop it mid-step; cleared once
    /// the walk has finished.
    /// </summary>
    private IEnumerator StartEatingCoroutine;
    /// <summary>
    /// True from the start of StartEating until the tunnel exit or the base hole finishes the move;
    /// it suppresses idle clips and is the precondition for SpeedUpMove.
    /// </summary>
    private bool IsMoveing;
    /// <summary>
    /// Non-null while SpeedUpEating or ExitFromTunnel runs; SpeedUpMove starts nothing new while it
    /// is set, and ExitFromTunnel or the base-hole branch of EnterHole clears it.
    /// </summary>
    private IEnumerator SpeedUpEatingCoroutine;

    /// <summary>
    /// Bunny type used for the walk's clips and sounds, taken from the first selected object in
    /// StartEating or from Type in SpeedUpEating.
    /// </summary>
    private BUNNY_TYPE bunnyType;
    /// <summary>
    /// Destination hole and last walking direction are saved during a walk, so SpeedUpMove can
    /// still call EnterHole after the selection list has been emptied.
    /// </summary>
    private SelectBtnPos HolePos;
    private DIR_TYPE CurDir;
    private HOLE_TYPE HoleType;
    /// <summary>
    /// Only assigned in StartMove; every other method that reports to the panel depends on that
    /// call having happened.
    /// </summary>
    private GamePanel gamePanel;

    /// <summary>
    /// Column indexes into BunnyMoveAnimName for the three gesture clips that follow the thirteen
    /// movement clips.
    /// </summary>
    public enum ANIMATION_NAME_IDX
    {
        TELL_FOOD = 13,
        EUREKA = 14,
        SHAKING_HEAD = 15

    }

    /// <summary>
    /// Movement clip names, one row per bunny type. The first twelve columns form four groups of
    /// eat, enter and walk, so a step reads column (int)direction * 3 + offset; for example,
    /// direction value 1 with the walk offset 2 gives column 5. Column 12 is the exit clip used by
    /// ExitFromTunnel, and columns 13–15 match ANIMATION_NAME_IDX.
    /// </summary>
    public static string[,] BunnyMoveAnimName = {
        {
            "calvin_west_eat",
            "calvin_west_enter",
            "calvin_west_walk",

            "calvin_east_eat",
            "calvin_east_enter",
            "calvin_east_walk",

            "calvin_north_eat",
            "calvin_north_enter",
            "calvin_north_walk",

            "calvin_south_eat",
            "calvin_south_enter",
            "calvin_south_walk",
            "calvin_south_exit",

            "calvin_tell_food",
            "calvin_eureka",
            "calvin_shaking_head"
        },
        {
            "otto_west_eat",
            "otto_west_enter",
            "otto_west_walk",

            "otto_east_eat",
            "otto_east_enter",
            "otto_east_walk",

            "otto_north_eat",
            "otto_north_enter",
            "otto_north_walk",

            "otto_south_eat",
            "otto_south_enter",
            "otto_south_walk",
            "otto_south_exit",

            "otto_tell_food",
            "otto_eureka",
            "otto_shaking_head"
        },
        {
            "peanut_west_eat",
            "peanut_west_enter",
            "peanut_west_walk",

            "peanut_east_eat",
            "peanut_east_enter",
            "peanut_east_walk",

            "peanut_north_eat",
            "peanut_north_enter",
            "peanut_north_walk",

            "peanut_south_eat",
            "peanut_south_enter",
            "peanut_south_walk",
            "peanut_south_exit",

            "peanut_tell_food",
            "peanut_eureka",
            "peanut_shaking_head"
        },
        {
            "daisy_west_eat",
            "daisy_west_enter",
            "daisy_west_walk",

            "daisy_east_eat",
            "daisy_east_enter",
            "daisy_east_walk",

            "daisy_north_eat",
            "daisy_north_enter",
            "daisy_north_walk",

            "daisy_south_eat",
            "daisy_south_enter",
            "daisy_south_walk",
            "daisy_south_exit",

            "daisy_tell_food",
            "daisy_eureka",
            "daisy_shaking_head"
        }

    };


    /// <summary>
    /// Idle clips per bunny type, seven slots each. Rows with fewer clips are padded with empty
    /// strings, which IdleAnimation treats as a turn with no clip, so those bunnies idle less
    /// often.
    /// </summary>
    public static string[,] anim_idle = new string[4, 7] {
        {
            "calvin_idle1",
            "calvin_neutral_to_idle2",
            "calvin_neutral_to_idle5",
            "calvin_idle_whistle",
            "calvin_idle_juggling_start",
            "",
            "",


        },

        {
            "otto_burp_start",
            "otto_fart",
            "otto_idle1",
            "otto_idle4_start",
            "otto_idle_spork_start",
            "otto_idle_tummy",
            "otto_idle_yawn"


        },

        {
            "peanut_idle_blink1",
            "peanut_idle_blink2",
            "peanut_idle_bubble",
            "peanut_idle_giggle",
            "peanut_idle_impatient",
            "peanut_idle_twirl",
            "",

        },

        {
            "daisy_idle_adjustbow",
            "daisy_idle_blink",
            "daisy_idle_disapproving",
            "daisy_idle_eyeroll",
            "daisy_idle_shy",
            "daisy_idle_crossarms_foottap_start",
            "daisy_idle_petalpicking_start",

        }

    };

    /// <summary>
    /// Five eat variants per bunny type, picked at random by PlayEatSound for every food except
    /// mushroom.
    /// </summary>
    public static string[,] BunnyEatSound =
    {
        {
            "chr_Calvin_eat_01",
            "chr_Calvin_eat_02",
            "chr_Calvin_eat_03",
            "chr_Calvin_eat_04",
            "chr_Calvin_eat_05"

        },

        {
            "chr_Otto_eat_01",
            "chr_Otto_eat_02",
            "chr_Otto_eat_03",
            "chr_Otto_eat_04",
            "chr_Otto_eat_05"

        },

        {
            "chr_Peanut_eat_01",
            "chr_Peanut_eat_02",
            "chr_Peanut_eat_03",
            "chr_Peanut_eat_04",
            "chr_Peanut_eat_05"

        },

        {
            "chr_Daisy_eat_01",
            "chr_Daisy_eat_02",
            "chr_Daisy_eat_03",
            "chr_Daisy_eat_04",
            "chr_Daisy_eat_05"

        }
    };


    /// <summary>
    /// Three mushroom-eating variants per bunny type.
    /// </summary>
    public static string[,] BunnyEatMushroomSound =
    {
        {
            "chr_Calvin_Eat_Mushroom_01",
            "chr_Calvin_Eat_Mushroom_02",
            "chr_Calvin_Eat_Mushroom_03",
        },

        {
            "chr_Otto_Eat_Mushroom_01",
            "chr_Otto_Eat_Mushroom_02",
            "chr_Otto_Eat_Mushroom_03",
        },

        {
            "chr_Peanut_Eat_Mushroom_01",
            "chr_Peanut_Eat_Mushroom_02",
            "chr_Peanut_Eat_Mushroom_03",
        },

        {
            "chr_Daisy_Eat_Mushroom_01",
            "chr_Daisy_Eat_Mushroom_02",
            "chr_Daisy_Eat_Mushroom_03",
        }
    };


    /// <summary>
    /// Rows 0–3 are indexed by bunny type. Rows 4 and 5 are Otto's horizontal and vertical
    /// variants, chosen by PlayEnterSound from the walking direction, so Otto's default row is
    /// never read there.
    /// </summary>
    public static string[,] BunnyEnterSound =
    {
        {
            "chr_Calvin_enter_01",
            "chr_Calvin_enter_02",
            "chr_Calvin_enter_03",
        },

        {
            "chr_Otto_enter_01",
            "chr_Otto_enter_02",
            "chr_Otto_enter_03",
        },

        {
            "chr_Peanut_enter_01",
            "chr_Peanut_enter_02",
            "chr_Peanut_enter_03",
        },

        {
            "chr_Daisy_enter_01",
            "chr_Daisy_enter_02",
            "chr_Daisy_enter_03",
        },

        {
            "chr_Otto_enter_horz_01",
            "chr_Otto_enter_horz_02",
            "chr_Otto_enter_horz_03",
        },

        {
            "chr_Otto_enter_vert_01",
            "chr_Otto_enter_vert_02",
            "chr_Otto_enter_vert_03",
        },
    };

    /// <summary>
    /// Three exit variants per bunny type, played when the bunny comes out of a tunnel.
    /// </summary>
    public static string[,] BunnyExitSound =
    {
        {
            "chr_Calvin_exit_01",
            "chr_Calvin_exit_02",
            "chr_Calvin_exit_03",
        },

        {
            "chr_Otto_exit_01",
            "chr_Otto_exit_02",
            "chr_Otto_exit_03",
        },

        {
            "chr_Peanut_exit_01",
            "chr_Peanut_exit_02",
            "chr_Peanut_exit_03",
        },

        {
            "chr_Daisy_exit_01",
            "chr_Daisy_exit_02",
            "chr_Daisy_exit_03",
        }

    };

    /// <summary>
    /// Five footstep variants per bunny type; one is played at the start of every step of a normal
    /// walk.
    /// </summary>
    public static string[,] BunnyWalkSound =
    {
        {
            "chr_Calvin_walk_01",
            "chr_Calvin_walk_02",
            "chr_Calvin_walk_03",
            "chr_Calvin_walk_04",
            "chr_Calvin_walk_05"

        },

        {
            "chr_Otto_walk_01",
            "chr_Otto_walk_02",
            "chr_Otto_walk_03",
            "chr_Otto_walk_04",
            "chr_Otto_walk_05"

        },

        {
            "chr_Peanut_walk_01",
            "chr_Peanut_walk_02",
            "chr_Peanut_walk_03",
            "chr_Peanut_walk_04",
            "chr_Peanut_walk_05"


        },

        {
            "chr_Daisy_walk_01",
            "chr_Daisy_walk_02",
            "chr_Daisy_walk_03",
            "chr_Daisy_walk_04",
            "chr_Daisy_walk_05"


        },

    };




    // Use this for initialization
    void Start()
    {
        // Looked up in children, so the clips play on a child object while the tweens move this
        // transform.
        animator = GetComponentInChildren<Animator>();

        IdleAnimationIEnum = IdleAnimation();
        StartCoroutine(IdleAnimationIEnum);
    }


    public void StopIdleAnimation()
    {
        // The handle is nulled after the first stop, so a second call does nothing.
        if (IdleAnimationIEnum != null)
        {
            StopCoroutine(IdleAnimationIEnum);
            IdleAnimationIEnum = null;
        }

    }

    IEnumerator IdleAnimation()
    {
        // Length of the last idle clip, added to both bounds of the next random delay so a new
        // idle clip never starts before the previous one has run its full length: after a 2 s
        // clip, the next wait lies between 7 and 17 s.
        float PlayTime = 0;

        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(PlayTime + 5, PlayTime + 15));
            // A paused bunny skips this turn but keeps looping, so idling resumes by itself.
            if (IsPause)
                continue;

            // While walking, the movement clips own the animator, so idle turns pass without
            // playing anything.
            if (!IsMoveing)
            {
                // The integer Random.Range excludes its upper bound, so the column is 0–6,
                // covering all seven slots.
                string AnimName = anim_idle[(int)Type, UnityEngine.Random.Range(0, 7)];
                if (AnimName != "")
                {

                    // A clip name not found in the controller gives 0, so the next delay falls
                    // back to 5–15 s.
                    PlayTime = GetAnimTime(animator, AnimName);
                    animator.Play(AnimName, 0, 0f);
                }
            }
        }
    }

    void Update()
    {


    }

    public void TellFood()
    {
        // Plays the tell-food gesture from column 13 of this bunny's row, restarting it from the
        // first frame.
        string AnimName = BunnyMoveAnimName[(int)Type, (int)ANIMATION_NAME_IDX.TELL_FOOD];
        animator.Play(AnimName, 0, 0f);
    }
    /// <summary>
    /// Returns the walk coroutine, so a caller can yield until the bunny has entered, and possibly
    /// come out of, its hole. Returns null for an empty selection, in which case gamePanel is left
    /// unset.
    /// </summary>
    public Coroutine StartMove(GamePanel gPanel, List<GameObject> selObjList, List<GameObject> pathList, List<GameObject> holeList)
    {
        if (selObjList.Count <= 0)
            return null;

        gamePanel = gPanel;

        // The enumerator is kept so SpeedUpMove can stop this walk; StartEating consumes the lists
        // in place.
        StartEatingCoroutine = StartEating(selObjList, pathList, holeList);
        return StartCoroutine(StartEatingCoroutine);
    }

    /// <summary>
    /// Linear search by clip name over every clip in the controller. It returns 0 when none
    /// matches, which makes the waits that depend on it nearly immediate.
    /// </summary>
    public static float GetAnimTime(Animator anim, string aniName)
    {
        float Time = 0;
        foreach (var clip in anim.runtimeAnimatorController.animationClips)
        {
            if (clip.name == aniName)
            {
                Time = clip.length;
                break;
            }
        }
        return Time;
    }

    /// <summary>
    /// Otto uses row 4 for left or right moves and row 5 for any other direction; every other bunny
    /// uses its own row. Each picks one of three variants at random.
    /// </summary>
    private void PlayEnterSound(BUNNY_TYPE bunny_type, DIR_TYPE dir)
    {
        switch (bunny_type)
        {
            case BUNNY_TYPE.BUNNY_TYPE_OTTO:
                {
                    if (dir == DIR_TYPE.DIR_LEFT || dir == DIR_TYPE.DIR_RIGHT)
                    {
                        SoundManager.PlaySFX(BunnyEnterSound[4, UnityEngine.Random.Range(0, 3)], false, 0f, float.MaxValue, float.MaxValue);

                    }
                    else
                    {
                        SoundManager.PlaySFX(BunnyEnterSound[5, UnityEngine.Random.Range(0, 3)], false, 0f, float.MaxValue, float.MaxValue);

                    }
                }
                break;
            default:
                {
                    SoundManager.PlaySFX(BunnyEnterSound[(int)bunny_type, UnityEngine.Random.Range(0, 3)], false, 0f, float.MaxValue, float.MaxValue);

                }
                break;

        }

    }

    /// <summary>
    /// All four foods share the five-variant table and mushrooms use their own; empty and hole
    /// tiles fall through and play nothing.
    /// </summary>
    private void PlayEatSound(EATING_TYPE eat_type, BUNNY_TYPE bunny_type)
    {
        switch (eat_type)
        {
            case EATING_TYPE.EATING_TYPE_CARROT:
            case EATING_TYPE.EATING_TYPE_LETTUCE:
            case EATING_TYPE.EATING_TYPE_SQUASH:
            case EATING_TYPE.EATING_TYPE_FLOWER:
                {
                    SoundManager.PlaySFX(BunnyEatSound[(int)bunny_type, UnityEngine.Random.Range(0, 5)], false, 0f, float.MaxValue, float.MaxValue);


                }
                break;
            case EATING_TYPE.EATING_TYPE_MUSHROOM:
                {
                    SoundManager.PlaySFX(BunnyEatMushroomSound[(int)bunny_type, UnityEngine.Random.Range(0, 3)], false, 0f, float.MaxValue, float.MaxValue);
                }
                break;

        }
    }

    /// <summary>
    /// Maps a tile kind to its offset inside a direction's group of three clips: 0 (eat) for any
    /// food, 1 (enter) for a hole, 2 (walk) for an empty tile. Any other kind is logged and gives
    /// -1. The argument is passed by ref but never changed.
    /// </summary>
    private int GetBunnyAnimNameOffset(ref EATING_TYPE eat_type)
    {

        int idx = -1;
        switch (eat_type)
        {
            case EATING_TYPE.EATING_TYPE_CARROT:
            case EATING_TYPE.EATING_TYPE_LETTUCE:
            case EATING_TYPE.EATING_TYPE_SQUASH:
            case EATING_TYPE.EATING_TYPE_FLOWER:
            case EATING_TYPE.EATING_TYPE_MUSHROOM:
                {

                    idx = 0;

                }
                break;
            case EATING_TYPE.EATING_TYPE_EMPTY:
                {
                    idx = 2;
                }
                break;
            case EATING_TYPE.EATING_TYPE_HOLE:
                {
                    idx = 1;

                }
                break;
            default:
                {
                    Debug.LogError(eat_type.ToString());
                }
                break;
        }

        return idx;
    }
    /// <summary>
    /// Only acts during a walk. The normal walk is stopped first. An explosion sound matching
    /// bunnyType then plays on every call, even when a speed-up is already running and nothing else
    /// happens.
    /// </summary>
    public void SpeedUpMove(List<GameObject> selObjList, List<GameObject> pathList, List<GameObject> holeList)
    {
        if (!IsMoveing)
            return;

        if (StartEatingCoroutine != null)
        {
            StopCoroutine(StartEatingCoroutine);
        }

        switch (bunnyType)
        {
            case BUNNY_TYPE.BUNNY_TYPE_CALVIN:
                {
                    SoundManager.PlaySFX("food_Carrot_explosion_01");

                }
                break;
            case BUNNY_TYPE.BUNNY_TYPE_OTTO:
                {
                    SoundManager.PlaySFX("food_Lettuce_explosion_01");
                }
                break;
            case BUNNY_TYPE.BUNNY_TYPE_PEANUT:
                {
                    SoundManager.PlaySFX("food_Squash_explosion_01");

                }
                break;
            case BUNNY_TYPE.BUNNY_TYPE_DAISY:
                {
                    SoundManager.PlaySFX("food_Flower_explosion_01");
                }
                break;
            default:
                break;
        }
        if (SpeedUpEatingCoroutine == null)
        {

            // Set before either branch; ExitFromTunnel or the base-hole branch of EnterHole clears
            // it again.
            gamePanel.IsSpeedUp = true;

            // Empty selection means every tile was consumed and only the hole step is left, using
            // the hole data saved by StartEating; its move into the hole is cut short.
            if (selObjList.Count == 0)
            {
                // Kills any tween still moving the bunny toward the hole before EnterHole moves or
                // removes it.
                transform.DOKill();
                EnterHole(CurDir, HoleType, holeList, HolePos);

            }
            else
            {
                // SpeedUpEating first cleans up the tile and path segment that the stopped walk
                // had marked for late destruction.
                SpeedUpEatingCoroutine = SpeedUpEating(selObjList, pathList, holeList);
                StartCoroutine(SpeedUpEatingCoroutine);



            }



        }
    }

    /// <summary>
    /// Brings the bunny out of the paired hole. It jumps to the hole's position under the hole's
    /// mask child while the exit clip plays; after half the clip it moves back to the hole's parent
    /// and records the new grid position. It then clears IsMoveing, IsSpeedUp and the speed-up
    /// handle, ending the move.
    /// </summary>
    IEnumerator ExitFromTunnel(GameObject item)
    {
        Animator anim = animator;
        // Column 12, the exit clip, sits after the four direction groups.
        string AnimName = BunnyMoveAnimName[(int)bunnyType, 12];


        float time = GetAnimTime(anim, AnimName);

        anim.Play(AnimName, 0, 0f);
        transform.position = item.transform.position;
        

        transform.SetParent(item.transform.Find("mask"));

        SelectBtnPos curPos = item.GetComponent<SelectButton>().Pos;
        // The index is applied under the mask parent set just above, so it orders the bunny among
        // that mask's children; when it is -1 the order is left unchanged.
        int idx = gamePanel.GetTopSiblingIndex(curPos);

       
        if (-1 != idx)
        {
            transform.SetSiblingIndex(idx);
        }

        yield return new WaitForSeconds(time / 2);

        // Pause is checked only after the half-clip wait, so the bunny stays under the mask until
        // it is unpaused.
        while (IsPause)
            yield return null;


        transform.SetParent(item.transform.parent);
        // The grid position is updated only now, after the bunny has left the mask.
        OnChangePos(curPos);

        SoundManager.PlaySFX(BunnyExitSound[(int)bunnyType, UnityEngine.Random.Range(0, 3)], false, 0f, float.MaxValue, float.MaxValue);
        IsMoveing = false;

        gamePanel.IsSpeedUp = false;

        SpeedUpEatingCoroutine = null;
    }



    /// <summary>
    /// Plays the enter sound, then either ends the bunny at a base hole or starts the tunnel exit
    /// at the first hole in holeList with the same hole type and a different position. Returns that
    /// exit coroutine, or null for a base hole or when no such hole exists.
    /// </summary>
    Coroutine EnterHole(DIR_TYPE dir, HOLE_TYPE hole_type, List<GameObject> holeList, SelectBtnPos hole_pos)
    {
        PlayEnterSound(bunnyType,dir);

        if (hole_type == HOLE_TYPE.HOLE_TYPE_BASE)
        {

            // The panel drops this bunny from its grid, and the object is hidden, before the win
            // check runs. Destroy only takes effect at the end of the frame, so the field resets
            // after it still run.
            gamePanel.SendMessage("DestroyGirdObj", gameObject);

            gameObject.SetActive(false);
            gamePanel.CheckIsWin(Type);

            Destroy(gameObject);
            IsMoveing = false;
            gamePanel.IsSpeedUp = false;
            SpeedUpEatingCoroutine = null;
            
        }
        else
        {
            foreach (var it in holeList)
            {
                if (it.GetComponent<Eating>().HoldType == hole_type && it.GetComponent<SelectButton>().Pos != hole_pos)
                {
                    // Held like a running speed-up, so a request during the exit starts no second
                    // one.
                    SpeedUpEatingCoroutine = ExitFromTunnel(it);
                    return StartCoroutine(SpeedUpEatingCoroutine);
                }
            }

        }
        return null;

    }
    /// <summary>
    /// Finishes a walk at once: every tile but the last is handled in the same frame with no
    /// waiting, and only the final hole tile keeps its timed approach. IsPause is not checked
    /// anywhere in this coroutine.
    /// </summary>
    IEnumerator SpeedUpEating(List<GameObject> selObjList, List<GameObject> pathList, List<GameObject> holeList)
    {


        if (selObjList.Count <= 0)
            yield break;


        // StartEating marks the current path segment and food tile LateDestroy before its timed
        // wait. If it was stopped during that wait, they are still in the lists, so the first
        // marked entry of each is removed and destroyed. Breaking right after Remove is required,
        // because changing a list while foreach walks it throws.
        foreach (var it in pathList)
        {
            if (it.GetComponent<SelPath>().LateDestroy == true)
            {
                pathList.Remove(it);
                Destroy(it);
                break;
            }
        }

        foreach (var it in selObjList)
        {
            if (it.GetComponent<Eating>() != null && it.GetComponent<Eating>().LateDestroy == true)
            {
                selObjList.Remove(it);
                Destroy(it);
                break;
            }
        }

        // Stops the StartEating tween still moving the bunny, so it does not override the
        // placements below.
        transform.DOKill();
        var SelPos = GetComponent<SelectButton>().Pos;
        bunnyType = Type;


        // Hole data are read again here because the cleanup above may have shortened the list; as
        // in StartEating, the last entry is taken as the hole.
        GameObject HoleObj = selObjList[selObjList.Count - 1];
        HoleType = HoleObj.GetComponent<Eating>().HoldType;
        HolePos = HoleObj.GetComponent<SelectButton>().Pos;

        while (selObjList.Count > 0)
        {

            GameObject curObj = selObjList[0];
            SelectBtnPos curPos = curObj.GetComponent<SelectButton>().Pos;
            var eat_type = curObj.GetComponent<Eating>().Type;

            int idx = GetBunnyAnimNameOffset(ref eat_type);



            GameObject path = pathList[0];
            SelPath selPath = path.GetComponent<SelPath>();
            CurDir = selPath.Dir;
            var NodePathEndPos = selPath.EndPos;

            Animator anim = animator;

            // Same clip choice as the normal walk: the direction's group times three, plus the
            // tile offset.
            string AnimName = BunnyMoveAnimName[(int)bunnyType, (int)CurDir * 3 + idx];
            anim.Play(AnimName, 0, 0f);

            float time = GetAnimTime(anim, AnimName);
            selPath.StartMove = true;
            path.transform.DOLocalMove(curObj.transform.localPosition, time).SetEase(Ease.Linear);

            int siblingIdx = gamePanel.GetTopSiblingIndex(curPos);
            if (-1 != siblingIdx)
            {
                transform.SetSiblingIndex(siblingIdx);
            }

            // Intermediate tiles: the bunny and the path segment are placed on the tile at once,
            // and food is removed through the panel and the tile's OnSpeedUpPath handler with no
            // wait, so the loop runs through all of them in one frame.
            if (selObjList.Count > 1)
            {
                transform.position = curObj.transform.position;
                path.transform.position = curObj.transform.position;


                if (eat_type != EATING_TYPE.EATING_TYPE_EMPTY)
                {
                    Eated = true;
                    gamePanel.SendMessage("DestroyGirdObj", curObj);
                    curObj.SendMessage("OnSpeedUpPath", bunnyType);
                }

                selObjList.RemoveAt(0);

            }
            else
            {
                // The last tile is the hole: the bunny moves onto it over half the clip, goes
                // under its mask, and waits the other half before EnterHole.
                selObjList.RemoveAt(0);
                transform.DOMove(curObj.transform.position, time / 2).SetEase(Ease.Linear);
                yield return new WaitForSeconds(time / 2);
                transform.SetParent(curObj.transform.Find("mask"));
                yield return new WaitForSeconds(time / 2);



            }

            OnChangePos(curPos);

            // A path segment is destroyed as soon as the bunny reaches its end tile, unlike
            // StartEating, which defers this to the end of the step.
            if (curPos.Row == NodePathEndPos.Row && curPos.Col == NodePathEndPos.Col)
            {
                Destroy(path);
                pathList.RemoveAt(0);
            }

        }
        EnterHole(CurDir, HoleType, holeList, HolePos);

    }




    /// <summary>
    /// Normal walk. The first selected object is the bunny itself and the last is the hole. Each
    /// step picks a clip from the path segment's direction and the tile kind, updates the grid
    /// position, then tweens onto the tile over the clip's length. Food tiles are eaten, and the
    /// hole tile ends with EnterHole, whose coroutine is awaited before the handle is cleared.
    /// </summary>
    IEnumerator StartEating(List<GameObject> selObjList, List<GameObject> pathList, List<GameObject> holeList)
    {


        IsMoveing = true;
        // The bunny's own entry is removed so that index 0 is always the next tile to step on.
        var SelPos = selObjList[0].GetComponent<SelectButton>().Pos;
        bunnyType = selObjList[0].GetComponent<Bunny>().Type;
        selObjList.RemoveAt(0);

        GameObject HoleObj = selObjList[selObjList.Count - 1];
        HoleType = HoleObj.GetComponent<Eating>().HoldType;
        HolePos = HoleObj.GetComponent<SelectButton>().Pos;

        CurDir = DIR_TYPE.DIR_INVALID;

        while (selObjList.Count > 0)
        {
            GameObject curObj = selObjList[0];
            SelectBtnPos curPos = curObj.GetComponent<SelectButton>().Pos;

            EATING_TYPE eat_type = curObj.GetComponent<Eating>().Type;
            int idx = GetBunnyAnimNameOffset(ref eat_type);







            // pathList[0] is the segment containing the current tile; it is only removed when the
            // bunny reaches that segment's end tile, so several tiles can share one segment.
            GameObject path = pathList[0];

            SelPath selPath = path.GetComponent<SelPath>();
            CurDir = selPath.Dir;
            var NodePathEndPos = selPath.EndPos;

            Animator anim = animator;

            string AnimName = BunnyMoveAnimName[(int)bunnyType, (int)CurDir * 3 + idx];
            anim.Play(AnimName, 0, 0f);

            float time = GetAnimTime(anim, AnimName);
            
            selPath.StartMove = true;
            path.transform.DOLocalMove(curObj.transform.localPosition, time).SetEase(Ease.Linear);

            int siblingIdx = gamePanel.GetTopSiblingIndex(curPos);
            if (-1 != siblingIdx)
            {

                transform.SetSiblingIndex(siblingIdx);
            }


            SoundManager.PlaySFX(BunnyWalkSound[(int)bunnyType, UnityEngine.Random.Range(0, 5)], false, 0f, float.MaxValue, float.MaxValue);


            // The grid is told about the new position at the start of the step, before the bunny
            // has moved there.
            OnChangePos(curPos);

            bool NeedDestroyPath = false;
            if (curPos.Row == NodePathEndPos.Row && curPos.Col == NodePathEndPos.Col)
            {
                NeedDestroyPath = true;
                // Marked so SpeedUpEating can find and remove this segment if the walk is stopped
                // before the step ends.
                selPath.LateDestroy = true;

            }


           

            if (selObjList.Count > 1)
            {

                if (eat_type != EATING_TYPE.EATING_TYPE_EMPTY)
                {
                    Eated = true;
                    gamePanel.SendMessage("DestroyGirdObj", curObj);
                    // Marked for the same reason as the path segment; the panel has already
                    // dropped the tile from its grid.
                    curObj.GetComponent<Eating>().LateDestroy = true;

                }

                transform.DOMove(curObj.transform.position, time).SetEase(Ease.Linear);
                
                // The clip length is split into time - 0.1 s, a hide, and a final 0.1 s before
                // Destroy: with a 1 s clip, the food disappears at 0.9 s and is destroyed at 1.0
                // s, plus any pause time.
                yield return new WaitForSeconds(time - 0.1f);
                while (IsPause)
                    yield return null;



                //等效果做完再销毁掉，否则会造成bug
                if (eat_type != EATING_TYPE.EATING_TYPE_EMPTY)
                {

                    curObj.SetActive(false);
                }
                yield return new WaitForSeconds(0.1f);
                while (IsPause)
                    yield return null;

                if (eat_type != EATING_TYPE.EATING_TYPE_EMPTY)
                {
                    Destroy(curObj);
                }



                // Removed only after the waits, so a stopped walk leaves the current tile at index
                // 0 for SpeedUpEating.
                selObjList.RemoveAt(0);
                // The eat sound plays at the end of the step; empty tiles play none.
                PlayEatSound(eat_type, bunnyType);
              
            }
            else
            {
                // The final tile is the hole: the bunny spends half the clip moving onto it, then
                // is parented under the hole's mask child for the second half.
                selObjList.RemoveAt(0);
                transform.DOMove(curObj.transform.position, time / 2).SetEase(Ease.Linear);
                yield return new WaitForSeconds(time / 2);
                while (IsPause)
                    yield return null;


                transform.SetParent(curObj.transform.Find("mask"));


                yield return new WaitForSeconds(time / 2);
                while (IsPause)
                    yield return null;

            }

            if (NeedDestroyPath)
            {
                Destroy(path);
                // The count check keeps RemoveAt from throwing on an emptied list.
                if (pathList.Count > 0)
                {
                    pathList.RemoveAt(0);
                }

            }



        }

        // Yielding a null Coroutine waits one frame; otherwise this waits until the tunnel exit
        // has finished.
        yield return EnterHole(CurDir, HoleType, holeList, HolePos);
        StartEatingCoroutine = null;
    }
    /// <summary>
    /// Order matters: the panel receives the old position read here before it is overwritten with
    /// the new one.
    /// </summary>
    void OnChangePos(SelectBtnPos newPos)
    {


        SelectBtnPos curPos = GetComponent<SelectButton>().Pos;

        gamePanel.BunnyChangePos(curPos, newPos);

        GetComponent<SelectButton>().Pos = newPos;



    }


}
