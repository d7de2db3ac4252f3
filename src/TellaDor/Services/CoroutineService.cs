using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Runs routines that yield CoroutineUtils tokens: the first step at once, then one step in each
    /// later frame whose time has reached the token. A routine ends with its owner.
    /// </summary>
    public class CoroutineService : MonoBehaviour
    {
        private class Routine
        {
            public UnityEngine.Object owner;
            public IEnumerator<float> body;
            public int frame;
        }

        private readonly List<Routine> _routines = new List<Routine>();

        public void StartCoroutine(UnityEngine.Object owner, IEnumerator<float> routine)
        {
            var r = new Routine { owner = owner, body = routine };
            if (Step(r)) _routines.Add(r);
        }

        private void Update()
        {
            foreach (Routine r in _routines.ToArray())
            {
                if (!r.owner) _routines.Remove(r);
                else if (r.frame < Time.frameCount && r.body.Current <= Time.time && !Step(r)) _routines.Remove(r);
            }
        }

        private bool Step(Routine r)
        {
            r.frame = Time.frameCount;
            try
            {
                return r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }
}
