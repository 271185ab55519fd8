/*
 * Exception for configuration file errors, declared in the global namespace. It has the usual
 * message, inner-exception and serialization constructors, so it can be serialized like other
 * exceptions.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class ConfigFileMngrException : Exception
{
   public ConfigFileMngrException()
   {
   }

   public ConfigFileMngrException(string message) : base(message)
      {
      }

   public ConfigFileMngrException(string message, Exception inner) : base(message, inner)
      {
      }
   protected ConfigFileMngrException(System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base(info, context)
      {
      }
}
