/*
 * Builds a distance field around a circle on a width by height grid and writes it as ASCII shading
 * to distance_field.txt in the working directory. It regenerates on Reset and on every inspector
 * change through OnValidate.
 */
using System;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;



/// <summary>
/// 测试算法的地方
/// </summary>
public class TestMathCompute : MonoBehaviour
{
    [SerializeField]
    int width = 40;
    [SerializeField]
    int height = 40;
    [SerializeField]
    double circleRadius = 10;
    [SerializeField]
    Vector2 center = Vector2.one * 0.5f;

    private void Reset()
    {
        PPRINT();

    }

    private void PPRINT()
    {
        double[,] distanceField = new double[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                double dx = x - width * center.x;
                double dy = y - height * center.y;

                // The value is the distance divided by circleRadius, minus 1: negative inside the
                // circle, 0 on its edge and 1 at twice the radius. With width 40 and center 0.5
                // the center is at (20, 20), so cell (35, 20) gives 15/10 − 1 = 0.5.
                var radius = Math.Sqrt(dx * dx + dy * dy) / circleRadius - 1;
                distanceField[x, y] = radius;
            }
        }

        // The file is overwritten on each call. Each text line holds one x with y running across,
        // so the drawing is the grid transposed.
        using (StreamWriter f = File.CreateText("distance_field.txt"))
        {
            for (int x = 0; x < width; x++)
            {

                for (int y = 0; y < height; y++)
                {
                    f.Write(GetGreyShade((float)distanceField[x, y]));
                }
                f.WriteLine();
            }
        }
    }

    private void OnValidate()
    {
        PPRINT();
    }


    /// <summary>
    /// The eleven characters run from lightest to densest, and a shade's index is its clamped value
    /// times 10, rounded.
    /// </summary>
    static readonly char[] greyScale = new char[]
    {
        ' ',
        '_',
        '.',
        '-',
        '=',
        '+',
        '*',
        '%',
        '&',
        '$',
        '#'
    };

    /// <summary>
    /// The value is clamped to [0, 1], so the inside of the circle becomes a space. Math.Round
    /// rounds halves to even, so 0.25 gives 2.5, which becomes 2 ('.'), and 0.5 gives 5 ('+').
    /// </summary>
    public static char GetGreyShade(float greyValue)
    {
        // ensure polarity is consistent
        if (greyValue < 0)
        {
            greyValue = 0;
        }

        if (greyValue > 1)
        {
            greyValue = 1;
        }

        // validate grayValue
        if (greyValue < 0 || greyValue > 1)
        {
            throw new ArgumentOutOfRangeException("greyValue",
                "Value must be between 0.0 and 1.0");
        }

        // convert 0.0 -  1.0 scale to 0-10 scale
        int scaledValue = (int)Math.Round(greyValue * (greyScale.Length - 1));

        return greyScale[scaledValue];
    }


}
