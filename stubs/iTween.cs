// Stand-in for the iTween animation library (StansAssets.Animation.iTween): MoveTo and ScaleTo
// take the object from where it is to the target over "time" seconds after "delay", and end
// exactly at the target. Axes the hash leaves out keep their value; the ease only names a curve.
using System;
using System.Collections;
using UnityEngine;

namespace StansAssets.Animation
{
    public class iTween : MonoBehaviour
    {
        public enum EaseType { easeInCirc, easeInCubic }

        bool scale;
        Vector3 from, to;
        float time, delay, elapsed;

        public static Hashtable Hash(params object[] args)
        {
            var hash = new Hashtable();
            for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
            return hash;
        }

        public static void MoveTo(GameObject target, Hashtable args) => Begin(target, args, false);

        public static void ScaleTo(GameObject target, Hashtable args) => Begin(target, args, true);

        static void Begin(GameObject target, Hashtable args, bool scale)
        {
            foreach (iTween running in target.GetComponents<iTween>())
            {
                if (running.scale == scale) Destroy(running);
            }
            iTween tween = target.AddComponent<iTween>();
            tween.scale = scale;
            tween.from = tween.Current;
            tween.to = new Vector3(Axis(args, "x", tween.from.x), Axis(args, "y", tween.from.y), Axis(args, "z", tween.from.z));
            tween.time = Axis(args, "time", 1);
            tween.delay = Axis(args, "delay", 0);
            if (tween.time <= 0 && tween.delay <= 0) tween.Step(0);
        }

        static float Axis(Hashtable args, string key, float otherwise)
        {
            return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
        }

        Vector3 Current
        {
            get => scale ? transform.localScale : transform.position;
            set
            {
                if (scale) transform.localScale = value;
                else transform.position = value;
            }
        }

        void Update() => Step(Time.deltaTime);

        void Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return;
            float t = time <= 0 ? 1 : (elapsed - delay) / time;
            Current = t >= 1 ? to : Vector3.Lerp(from, to, t);
            if (t >= 1) Destroy(this);
        }
    }
}
