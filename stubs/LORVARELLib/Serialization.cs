// Replacement for the LORVARELLib library: unity_serialization and Components.Interfaces - inspector options, lifecycle interfaces.
using System;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.unity_serialization {
  /** An optional value set in the inspector. */
  [Serializable]
  public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;
    public Option<A> value => _isSome ? F.some(_value) : Option<A>.None;
  }
}

namespace com.beltelor.LORVARELLib.Components.Interfaces {
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_LateUpdate { void LateUpdate(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_OnDisable { void OnDisable(); }
  public interface IMB_OnDrawGizmosSelected { void OnDrawGizmosSelected(); }
}
