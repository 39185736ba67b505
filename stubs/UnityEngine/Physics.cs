// Stand-in for the Unity engine: colliders, the character controller, ray and sphere casts, cameras and renderers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    /// <summary>Moves its transform; the floor at y = 0 stops a fall and grounds it.</summary>
    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 next = transform.position + motion;
            isGrounded = next.y <= 0f;
            next.y = Math.Max(next.y, 0f);
            transform.position = next;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>Transforms are read when a cast runs, so there is nothing to sync.</summary>
        public static void SyncTransforms()
        {
        }

        /// <summary>The nearest hit; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = Cast(ray, 0f, maxDistance, queryTriggerInteraction).OrderBy(hit => hit.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>Boxes that the sphere already touches at the start are hit at distance 0, as in Unity.</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Cast(ray, radius, maxDistance, queryTriggerInteraction).ToArray();

        // Each enabled BoxCollider is a box oriented by its transform, grown by the radius, met by the ray
        // in the box's own space.
        private static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, QueryTriggerInteraction queryTriggerInteraction)
        {
            foreach (BoxCollider box in Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None))
            {
                if (!box.enabled || (box.isTrigger && queryTriggerInteraction != QueryTriggerInteraction.Collide))
                {
                    continue;
                }

                Transform t = box.transform;
                Vector3 origin = t.InverseTransformPoint(ray.origin) - box.center;
                Vector3 direction = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
                Vector3 scale = t.lossyScale;
                Vector3 half = box.size * 0.5f + new Vector3(radius / Math.Abs(scale.x), radius / Math.Abs(scale.y), radius / Math.Abs(scale.z));

                float enter = float.NegativeInfinity;
                float exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    if (Math.Abs(direction[axis]) < 1e-8f)
                    {
                        if (Math.Abs(origin[axis]) > half[axis])
                        {
                            exit = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float near = (-half[axis] - origin[axis]) / direction[axis];
                    float far = (half[axis] - origin[axis]) / direction[axis];
                    enter = Math.Max(enter, Math.Min(near, far));
                    exit = Math.Min(exit, Math.Max(near, far));
                }

                if (exit < enter || exit < 0f || enter > maxDistance || (enter < 0f && radius == 0f))
                {
                    continue;
                }
                float distance = Math.Max(enter, 0f);
                yield return new RaycastHit { collider = box, point = ray.origin + ray.direction * distance, distance = distance };
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The stand-in has no tags: the first active camera.</summary>
        public static Camera main => Object.FindAnyObjectByType<Camera>();
    }

    public class MeshRenderer : Component
    {
    }
}
