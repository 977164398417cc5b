using System;
using UnityEngine;

namespace Clover
{
    /// <summary>
    /// A colour kept as three 0..255 channels, as the chat settings write it ("R.G.B") and as label
    /// markup writes it ("RRGGBB"). Starts as black.
    /// </summary>
    public class ColorRef
    {
        int mRed;
        int mGreen;
        int mBlue;

        public ColorRef()
        {
        }

        public void SetColor(int red, int green, int blue)
        {
            mRed = Math.Min(Math.Max(red, 0), 255);
            mGreen = Math.Min(Math.Max(green, 0), 255);
            mBlue = Math.Min(Math.Max(blue, 0), 255);
        }

        //! "255.200.31" 형식. 세 값이 모두 숫자가 아니면 그대로 둔다.
        public void SetColorByDecimal(string decimalColor)
        {
            if (string.IsNullOrEmpty(decimalColor))
                return;

            string[] parts = decimalColor.Split('.');
            int red, green, blue;
            if (parts.Length == 3
                && int.TryParse(parts[0].Trim(), out red)
                && int.TryParse(parts[1].Trim(), out green)
                && int.TryParse(parts[2].Trim(), out blue))
            {
                SetColor(red, green, blue);
            }
        }

        public int GetRed()
        {
            return mRed;
        }

        public int GetGreen()
        {
            return mGreen;
        }

        public int GetBlue()
        {
            return mBlue;
        }

        //! "FFC81F" 형식 (NGUI 라벨 컬러 태그용)
        public string ToHexString()
        {
            return string.Format("{0:X2}{1:X2}{2:X2}", mRed, mGreen, mBlue);
        }

        public Color ToColor
        {
            get { return new Color(mRed / 255f, mGreen / 255f, mBlue / 255f, 1f); }
        }
    }
}
