/*
 * Declares the abstract base whose subclasses each report their ContextType through the Type
 * property.
 */
using System;

namespace Dax.Analyzer
{
   public abstract class AbstractContext
   {
      public abstract ContextType Type { get; }
   }
}
