/*
 * Rotates a vector counter-clockwise about z with the 2D rotation matrix and keeps z; (1,0,0) at
 * 90 degrees gives about (0,1,0).
 */
using System;
using UnityEngine;

public static class MathUtil
{
    /// <summary>
    /// 向量绕z轴逆时针旋转degrees度
    /// </summary>
    public static Vector3 RotateRound(Vector3 v, float degrees)
    {
        float rad = degrees * MathF.PI / 180;
        float cos = MathF.Cos(rad);
        float sin = MathF.Sin(rad);
        return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
    }
}
