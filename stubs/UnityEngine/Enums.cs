// Stand-in for Unity's enums used by the scripts: KeyCode (the keys read and the ones users type; Unity's values), Space, PrimitiveType, RigidbodyConstraints, QueryTriggerInteraction.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57, A = 97, B = 98, C = 99, D = 100, E = 101,
        F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113,
        R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, UpArrow = 273,
        DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, LeftControl = 306, Mouse0 = 323,
        Mouse1 = 324, Mouse2 = 325
    }

    public enum Space { World = 0, Self = 1 }

    public enum PrimitiveType { Cube = 3 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }
}
