/*
 * Pulses a set of UI Images while enabled, either fading their alpha fully between 0 and 1 or
 * scaling their rect size around the starting size. Start records the starting sizes for the size
 * mode. FixedUpdate advances a shared phase each physics step and applies it. Setting Enabled to
 * false restores full alpha or the recorded sizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITween : MonoBehaviour {
    public Type type;
    public Image[] sprites;
    private Vector2[] originalSizes;
    bool _enabled = false;
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        // Only a real change acts. Turning off puts the phase at 1 so a later start begins opaque;
        // turning on leaves the work to FixedUpdate.
        set
        {
            if (_enabled != value)
            {
                switch (type)
                {
                    case Type.alpha:
                        if (!value)
                        {
                            alpha = 1;
                            foreach (Image s in sprites)
                            {
                                Color color = s.color;
                                color.a = 1;
                                s.color = color;
                            }
                        }
                        break;
                    case Type.size:
                        if (!value)
                        {
                            // Stays null until Start runs, in which case a disable restores
                            // nothing.
                            if (originalSizes != null)
                            {
                                for (int i = 0; i < sprites.Length; i++)
                                {
                                    sprites[i].rectTransform.sizeDelta = originalSizes[i];
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                _enabled = value;
            }
        }
    }
    float alpha;
    public float speed;
    void Start () {
        if (type == Type.size)
        {
            originalSizes = new Vector2[sprites.Length];
            for (int i = 0; i < sprites.Length; i++)
            {
                originalSizes[i] = sprites[i].rectTransform.sizeDelta;
            }
        }
	}
	void FixedUpdate () {
        if (_enabled)
        {
            // The phase rises to 1, then drops by 2 to just above -1, so its absolute value sweeps
            // 1 → 0 → 1. Example: speed 2 with a 0.02 s step wraps every 50 steps, one second per
            // cycle.
            alpha += Time.fixedDeltaTime * speed;
            if (alpha > 1)
            {
                alpha -= 2;
            }
            float a = Mathf.Clamp01(Mathf.Abs(alpha));
            switch (type)
            {
                case Type.alpha:
                    foreach (Image s in sprites)
                    {
                        Color color = s.color;
                        // With no floor, the images become fully transparent at the middle of each
                        // cycle.
                        color.a = a;
                        s.color = color;
                    }
                    break;
                case Type.size:
                    // At a = 0 the scale is 1.25, and at a = 1 it is 0.75; it is applied to the
                    // stored size each step, so changes never accumulate.
                    float scale = 1.25f - a * 0.5f;
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        sprites[i].rectTransform.sizeDelta = originalSizes[i] * scale;
                    }
                    break;
                default:
                    break;
            }
        }
	}
    public enum Type
    {
        alpha, size
    }
}
