using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс отвечает за обработку прозрачности объекта
/// </summary>
public class ObjectHighlightingImage : Image
{
    private bool isHighlighting; // Переменная отвечает за мерцание объекта 
    private bool isTransparent; // Переменная отвечает за прозрачность объекта
    private const float DURATION = 0.5f; // Время мерцания объекта
    private float timeLeft; // Оставшееся время
    private Color colorTransparent;
    private Color colorHighlighted;

    /// <summary>
    /// Starts fully transparent; the highlighted colour keeps the same RGB at alpha 0.8.
    /// </summary>
    protected override void Start()
    {
        colorTransparent = new Vector4(color.r, color.g, color.b, 0.0f);
        color = colorTransparent;
        colorHighlighted = new Vector4(color.r, color.g, color.b, 0.8f);
        isHighlighting = true;
        isTransparent = false;
        timeLeft = 0;
    }
    /// <summary>
    /// Обновление
    /// </summary>
    void FixedUpdate()
    {
        if (isHighlighting)
        {
            // Every 0.5 seconds the colour flips between transparent and highlighted, making a
            // blink with a one-second cycle.
            if (timeLeft <= 0)
            {
                timeLeft = DURATION;
                if (isTransparent)
                {
                    color = colorHighlighted;
                }
                else
                {
                    color = colorTransparent;
                }

                isTransparent = !isTransparent;
            }
            else
            {
                // Uses Time.deltaTime inside FixedUpdate, which Unity returns as the fixed step
                // there.
                timeLeft -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Включает/выключает мерцание объекта
    /// </summary>
    /// <param name="isOn">Флаг отвечает на: Включено/Выключено</param>
    public void setHighlighting(bool isOn)
    {
        isHighlighting = isOn;
    }
}
