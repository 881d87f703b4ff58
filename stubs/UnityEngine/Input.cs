// Stand-in for the Unity engine: the mouse, an orthographic main camera and raycasts against box colliders.
using System;

namespace UnityEngine
{
    /// <summary>The left mouse button, which the host presses and releases at a screen point.</summary>
    public static class Input
    {
        static bool held, wentDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button == 0 && held;

        /// <summary>True only on the frame the button went down.</summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && wentDown;

        public static void Press(float x, float y)
        {
            wentDown |= !held;
            held = true;
            mousePosition = new Vector3(x, y, 0);
        }

        public static void Release() => held = wentDown = false;

        internal static void FrameEnded() => wentDown = false;
    }

    public class Camera
    {
        public static Camera main { get; } = new Camera();

        /// <summary>Orthographic, standing at z -1000: the screen point x,y looks along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(new Vector3(position.x, position.y, -1000), new Vector3(0, 0, 1));
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>Finds the nearest box collider on an active object that the ray crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var component in Engine.Active())
            {
                if (!(component is BoxCollider box)) continue;
                var c = box.transform.position + box.center;
                float near = 0, far = float.PositiveInfinity;
                if (Slab(ray.origin.x, ray.direction.x, c.x, box.size.x, ref near, ref far)
                    && Slab(ray.origin.y, ray.direction.y, c.y, box.size.y, ref near, ref far)
                    && Slab(ray.origin.z, ray.direction.z, c.z, box.size.z, ref near, ref far)
                    && near < hit.distance)
                    hit = new RaycastHit { collider = box, distance = near };
            }
            return hit.collider != null;
        }

        /// <summary>Narrows the ray's span [near, far] to where it lies between one pair of the box's faces.</summary>
        static bool Slab(float origin, float direction, float center, float size, ref float near, ref float far)
        {
            float low = center - size / 2, high = center + size / 2;
            if (direction == 0) return origin >= low && origin <= high;
            float t0 = (low - origin) / direction, t1 = (high - origin) / direction;
            near = Math.Max(near, Math.Min(t0, t1));
            far = Math.Min(far, Math.Max(t0, t1));
            return near <= far;
        }
    }
}
