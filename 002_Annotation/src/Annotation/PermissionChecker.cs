/*
 * Reports whether the camera and flashlight permissions are known to the package manager, by
 * looking up each one's info.
 */
using Android.Content;
using Android.Content.PM;

namespace Annotation
{
	internal class PermissionChecker
    {
        public const string CameraPermission = "android.permission.CAMERA";
        public const string FlashlightPermission = "android.permission.FLASHLIGHT";

        public static bool HasCameraPermission(Context ctx)
        {
            return HasPermissionDefinedInManifest(ctx, CameraPermission);
        }

        public static bool HasFlashlightPermission(Context ctx)
        {
            return HasPermissionDefinedInManifest(ctx, FlashlightPermission);
        }

        static bool HasPermissionDefinedInManifest(Context ctx, string permission)
        {
            PermissionInfo permInfo = null;

            // A throwing lookup is swallowed, which leaves permInfo null so the result is false.
            // Whether the permission is granted to this app is not checked.
            try 
            {
                permInfo = ctx.PackageManager.GetPermissionInfo (permission, PackageInfoFlags.Permissions);
            }
            catch { }

            return (permInfo != null);
        }
	}
}
