// Stand-in for the AdvancedInspector editor extension: its inspector attributes, which do nothing at run time.
using System;

namespace AdvancedInspector {
  public enum HelpType { Info, MessageBox }

  [AttributeUsage(AttributeTargets.Field)] public class DontAllowSceneObjectAttribute : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public class CreateDerivedAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class HelpAttribute : Attribute {
    public HelpAttribute(HelpType type, string message) { }
  }
}
