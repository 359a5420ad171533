/*
 * Pairs a reflected property with its Category attribute; the constructor always sets hex to
 * false.
 */
using System.ComponentModel;
using System.Reflection;

public struct PropInfo {
   public PropInfo (PropertyInfo p, CategoryAttribute c) {
      prop = p; cat = c; hex = false;
   }
   public PropertyInfo prop;
   public CategoryAttribute cat;
   public bool hex;
}
