/*
 * Pulses a set of UI Text elements while enabled, either fading their alpha between a floor and
 * full or scaling their rect size around the starting size. Start records the starting sizes for
 * the size mode. FixedUpdate advances a shared phase and applies it on each physics step. Setting
 * Enabled to false stops the pulse and restores full alpha or the recorded sizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextTween : MonoBehaviour
{
    public Type type;
    /// <summary>
    /// Lowest alpha the fade reaches; with 0.4 the text swings between 0.4 and 1.
    /// </summary>
    [Range(0f, 1f)]
    public float tweeningMinValue; //для альфы
    public Text[] texts;
    private Vector2[] originalSizes; //для размера
    bool _enabled = false;
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        // Only a real change acts. Turning off resets the phase to 1 so the next start begins
        // fully opaque; turning on just lets FixedUpdate run.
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
                            foreach (Text s in texts)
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
                            // Null until Start has run, so disabling before Start leaves the sizes
                            // unchanged.
                            if (originalSizes != null)
                            {
                                for (int i = 0; i < texts.Length; i++)
                                {
                                    texts[i].rectTransform.sizeDelta = originalSizes[i];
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
    void Start()
    {
        if (type == Type.size)
        {
            originalSizes = new Vector2[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                originalSizes[i] = texts[i].rectTransform.sizeDelta;
            }
        }
    }
    void FixedUpdate()
    {
        if (_enabled)
        {
            // The phase climbs to 1 and then wraps down by 2, so its absolute value falls from 1
            // to 0 and rises back as a triangle wave. A full cycle takes 2 / speed seconds; speed
            // 1 at a 0.02 s step is 100 steps.
            alpha += Time.fixedDeltaTime * speed;
            if (alpha > 1)
            {
                alpha -= 2;
            }
            // Clamp01 keeps a within 0..1 even if a large step carries the phase past -1.
            float a = Mathf.Clamp01(Mathf.Abs(alpha));
            switch (type)
            {
                case Type.alpha:
                    foreach (Text s in texts)
                    {
                        Color color = s.color;
                        // Example: a floor of 0.4 and a = 0.5 give 0.4 + 0.5 × 0.6 = 0.7.
                        color.a = tweeningMinValue + a * (1f - tweeningMinValue);
                        s.color = color;
                    }
                    break;
                case Type.size:
                    // Scale runs from 1.25 at a = 0 to 0.75 at a = 1, always applied to the
                    // recorded size so it does not compound.
                    float scale = 1.25f - a * 0.5f;
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i].rectTransform.sizeDelta = originalSizes[i] * scale;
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
