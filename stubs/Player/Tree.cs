// Part of the stand-in player (Unity's scenes and prefabs are not here): helpers that build bare object trees.
using System;
using System.Linq;
using UnityEngine;

static class Tree
{
    public static GameObject Node(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static Animator Anim(GameObject go, float length, params string[] clipNames)
    {
        Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        // All clips share one length; Unity builds controllers from assets, not from clip lists.
        animator.runtimeAnimatorController = new RuntimeAnimatorController(clipNames.Select(c => new AnimationClip(c, length)).ToArray());
        return animator;
    }
}
