/*
 * Runs IEnumerator routines by hand, stepping each registered one once per call to Update, which
 * CoroutineManagerObject makes every frame. When a routine's current value is another IEnumerator,
 * that nested one is stepped until it finishes before the outer one moves on. Routines whose
 * MoveNext returns false are dropped from the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.Managers
{
	public class CoroutineManager
	{
		private List<IEnumerator> _routines = new List<IEnumerator>();
		
		public static CoroutineManager Instance
		{
			get { return CoroutineManagerObject.GetManager();}
		}
		
		public int Count
		{
		    get { return _routines.Count; }
		}
		
		public void Reset()
		{
			_routines.Clear();
		}
		
		public IEnumerator StartRoutine(IEnumerator routine)
		{
		    _routines.Add(routine);
			return routine;
		}
		
		public bool StopRoutine(IEnumerator routine)
		{
			return _routines.Remove(routine);
		}
		
		public void StopAllRoutines()
		{
		    _routines.Clear();
		}
		
		public void Update()
		{
		    // Walks backwards so that removing a finished routine does not shift the ones still to
		    // visit.
		    for (int i = _routines.Count - 1; i >= 0; i--)
		    {
		        IEnumerator rt = _routines[i];
		        if (!MoveNext(rt))
		        {
		            _routines.Remove(rt);
		        }
		    }
		}
		
		private bool MoveNext(IEnumerator rt)
		{
		    
			// Unity's timed yield types and WWW are only logged, not waited on, so the routine
			// simply advances on the next step.
			if (rt.Current is WaitForSeconds || rt.Current is WaitForFixedUpdate || rt.Current is WaitForEndOfFrame || rt.Current is WWW)
		    {
		        Debug.LogError("Type (" + rt.Current.GetType() + ") not supported in CoroutineManager");
		    }
		
		    if (rt.Current is IEnumerator && MoveNext((IEnumerator) rt.Current))
		    {
		        return true;
		    }
		
		    return rt.MoveNext();
		}
	}
}
