/*
 * Defines the prop kinds and a serializable record holding a prop's type, radiu and time values
 * and an index.
 */
using UnityEngine;
using System;

public enum PropType
{
    /// <summary>
    /// Random is 0 and the rest count up from 1 to 10 in order; GameProp draws a new prop for a
    /// Random box on every Reset.
    /// </summary>
    Random = 0,
    Bomb,               //地雷
    Iced,               //冰(障碍)
    Magnet,             //磁铁
    Jump,               //弹簧
    Missile,            //导弹
    Protect,            //护罩
    Aggressivity,
    Boost,              //加速
    Barrier,
    Dynamite,


};

[System.Serializable]
public class PropData
{
    public float radiu;
    public float time;
    private int index;
    public PropType type = PropType.Random;

    public int Index
    {
        set { index = value; }
        get { return index; }
    }
}
