using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    // ("key1", value1, "key2", value2, ...) as a dictionary.
    public static Dictionary<string, object> dictionaryWithKeyValues(params object[] keyValues)
    {
        var result = new Dictionary<string, object>();
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
            result[(string)keyValues[i]] = keyValues[i + 1];
        return result;
    }

    // Weight in kg, height in cm.
    public static float calculateBMI(float weight, float height)
    {
        float metres = height / 100f;
        return weight / (metres * metres);
    }

    // The language key of the BMI category, on the same bands as UiDonkuProfileBmi.
    public static string BMIRange(float bmi)
    {
        if (bmi > 40f) return "commom/bmi/extremeobesity";
        if (bmi > 30f) return "commom/bmi/obesity";
        if (bmi > 25f) return "commom/bmi/overweight";
        if (bmi > 18f) return "commom/bmi/normalweight";
        return "commom/bmi/underweight";
    }

    // An encoded image (PNG or JPG) as a sprite.
    public static Sprite SpriteFromBytes(byte[] data)
    {
        var texture = new Texture2D(1, 1);
        texture.LoadImage(data);
        return TextureToSprite(texture);
    }

    public static Sprite TextureToSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
