/*
 * Maps the saved "Quality" float to a render texture size by multiplying it by four and clamping
 * the result to an index: 0.6 gives index 2 and 2048, while 1.0 or more gives 3000.
 */
using UnityEngine;

namespace DraneVio.SaveSystem
{
    public class LocalQualitySettings : MonoBehaviour
    {
        public static int[] renderTextureSize = { 512, 1024, 2048, 3000 };

        public static int ConvertFloatQualityToIntQuality(float floatQuality) => Mathf.Clamp((int)(floatQuality * 4), 0, renderTextureSize.Length - 1);

        public static int GetCurrentResolution()
        {
            int val = ConvertFloatQualityToIntQuality(PersistenceManager.GetFloat("Quality"));


            return renderTextureSize[Mathf.Clamp(val, 0, renderTextureSize.Length - 1)];
        }
    }
}
