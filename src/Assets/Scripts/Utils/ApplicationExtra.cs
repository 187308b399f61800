/*
 * Reports whether code runs inside the editor or in a development build.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{

    public class ApplicationExtra
    {
        public static bool IsEditorOrDebug
        {
            get
            {
                return Application.isEditor || Debug.isDebugBuild;
            }
        }
    }
}
