// Stand-ins for the effects packages (asset-store art packages, not here: Colorful, Standard Assets image effects,
// 2DxFX, Stylized Fog, the FORGE3D timer, GUI Animator, the chest FX): plain components that keep their values and
// draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Colorful
{
    public class Technicolor : MonoBehaviour { public float Exposure; }

    public class Vibrance : MonoBehaviour { public float Amount; }
}

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }
}

public class _2dxFX_BurningFX : MonoBehaviour { public float Colors; }

public class _2dxFX_DesintegrationFX : MonoBehaviour { public float Desintegration; }

public class _2dxFX_DestroyedFX : MonoBehaviour { public float Destroyed; }

public class _2dxFX_Shiny_Reflect : MonoBehaviour { public float Light; }

public class StylizedFog : MonoBehaviour { }

// The FORGE3D timer: timers are kept under their id and never fire (they only step a beam's texture).
public class F3DTime : MonoBehaviour
{
    public static F3DTime time = new F3DTime();

    readonly Dictionary<int, Action> timers = new Dictionary<int, Action>();
    int lastId;

    public int AddTimer(float rate, int ticks, Action callBack)
    {
        timers[++lastId] = callBack;
        return lastId;
    }

    public void RemoveTimer(int id) { timers.Remove(id); }
}

public class GUIAnimSystem : MonoBehaviour
{
    public static GUIAnimSystem Instance = new GUIAnimSystem();

    public void MoveInAll() { }
}

// The chest opens when sent "Open"; its animation is art, so nothing moves here.
public class FCProp : MonoBehaviour { public GameObject m_Prefab; void Open() { } }

public class FCParticle : MonoBehaviour { }
