/*
 * Stand-in for the engine (not Unity itself): Transform with rotation about z only. Positions go
 * through the parent chain's translate-rotate-scale matrices, so a mirrored (negative) scale acts
 * as in Unity; the world angle is the sum of the local angles, as Unity's rotation is.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal float localAngle;
        internal Vector3 localScl = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // 2D affine part (a b / c d, tx ty) plus z scale and offset
        struct Matrix
        {
            public float a, b, c, d, tx, ty, sz, tz;

            public static readonly Matrix identity = new Matrix { a = 1, d = 1, sz = 1 };

            public Vector3 Apply(Vector3 v) => new Vector3(a * v.x + b * v.y + tx, c * v.x + d * v.y + ty, sz * v.z + tz);

            public Vector3 InverseApply(Vector3 v)
            {
                float det = a * d - b * c;
                float x = v.x - tx, y = v.y - ty;
                return new Vector3((d * x - b * y) / det, (a * y - c * x) / det, sz == 0 ? 0 : (v.z - tz) / sz);
            }

            public Matrix Mul(Matrix m) => new Matrix
            {
                a = a * m.a + b * m.c, b = a * m.b + b * m.d,
                c = c * m.a + d * m.c, d = c * m.b + d * m.d,
                tx = a * m.tx + b * m.ty + tx, ty = c * m.tx + d * m.ty + ty,
                sz = sz * m.sz, tz = sz * m.tz + tz
            };
        }

        Matrix Local
        {
            get
            {
                float r = localAngle * Mathf.Deg2Rad, cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
                return new Matrix
                {
                    a = cos * localScl.x, b = -sin * localScl.y, c = sin * localScl.x, d = cos * localScl.y,
                    tx = localPos.x, ty = localPos.y, sz = localScl.z, tz = localPos.z
                };
            }
        }

        Matrix World => parentTransform is null ? Local : parentTransform.World.Mul(Local);
        Matrix ParentWorld => parentTransform is null ? Matrix.identity : parentTransform.World;
        float WorldAngle => localAngle + (parentTransform is null ? 0f : parentTransform.WorldAngle);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, parentTransform))
                return;
            Vector3 worldPos = position, worldScale = lossyScale;
            float worldAngle = WorldAngle;
            bool was = gameObject.activeInHierarchy;

            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);

            if (worldPositionStays)
            {
                Vector3 parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
                localAngle = worldAngle - (newParent is null ? 0f : newParent.WorldAngle);
                position = worldPos;
            }
            Engine.ActiveChanged(gameObject, was);
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 position { get => ParentWorld.Apply(localPos); set => localPos = ParentWorld.InverseApply(value); }

        public Vector3 lossyScale
        {
            get
            {
                var s = localScl;
                for (var p = parentTransform; p != null; p = p.parentTransform)
                    s = Vector3.Scale(s, p.localScl);
                return s;
            }
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0f, 0f, Normalize(WorldAngle));
            set => localAngle = value.z - (parentTransform is null ? 0f : parentTransform.WorldAngle);
        }

        static float Normalize(float angle)
        {
            angle %= 360f;
            if (angle < 0f)
                angle += 360f;
            return angle >= 359.9995f ? 0f : angle;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            // Only the sign of axis.z is used, so the turn is always about the z line through
            // point, and an axis with zero z leaves the object where it is; Unity's RotateAround
            // turns about whatever axis is given.
            angle *= Math.Sign(axis.z);
            float r = angle * Mathf.Deg2Rad, cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
            var d = position - point;
            position = point + new Vector3(cos * d.x - sin * d.y, sin * d.x + cos * d.y, d.z);
            localAngle += angle;
        }

        // A snapshot, so that destroying or re-parenting children inside the loop is safe.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
