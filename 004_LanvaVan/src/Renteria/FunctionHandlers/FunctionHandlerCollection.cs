/*
 * Provides a serializable collection type for function handlers, along with design-time support.
 * The collection editor offers only command types whose created command reports exactly
 * EnumCommandType.Embedded. The type converter shows a collection as a short count string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
   [Serializable]
   [TypeConverter(typeof(FunctionHandlerCollectionTypeConverter))]
   public class FunctionHandlerCollection : CommandCollection
   {
      public FunctionHandlerCollection()
      {
         // empty
      }
   }

   public class FunctionHandlerCollectionEditor : CollectionEditor
   {
      private readonly Type[] _types;

      /// <summary>
      /// Builds the list of allowed types once per editor instance from the available commands; any
      /// command whose creation throws is skipped silently.
      /// </summary>
      public FunctionHandlerCollectionEditor(Type type)
         : base(type)
      {
         var eligibleCommands = new List<Type>();

         // fill list
         foreach (ICommand c in Novassembly.GetTheInstance().AvailableCommands)
         {
            try
            {
               IExecCommand command = ExecCommandBase.CreateCommand(c);
               // Uses an exact equality test, so a command flagged Embedded | Control (such as
               // HSequence in the catalogue) is not offered.
               if (command.Type == EnumCommandType.Embedded)
               {
                  eligibleCommands.Add(command.GetType());
               }
            }
            catch (Exception)
            {
            }
         }

         _types = eligibleCommands.ToArray();
      }

      protected override Type[] CreateNewItemTypes()
      {
         return _types;
      }
   }

   public class FunctionHandlerCollectionTypeConverter : TypeConverter
   {
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
         if (destinationType == typeof(string))
         {
            return true;
         }
         return base.CanConvertTo(context, destinationType);
      }

      /// <summary>
      /// Counts give "empty", "1 Function." or, for example, "3 Functions."; null gives "null". The
      /// destination type is not checked for these cases.
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext context,
          System.Globalization.CultureInfo culture,
          object value,
          Type destinationType)
      {
         if (value is FunctionHandlerCollection)
         {
            FunctionHandlerCollection col = value as FunctionHandlerCollection;
            if (col.Count == 0)
            {
               return "empty";
            }

            if (col.Count == 1)
            {
               return "1 Function.";
            }

            return col.Count + " Functions.";
         }

         if (value == null)
         {
            return "null";
         }

         return base.ConvertTo(context, culture, value, destinationType);
      }
   }
}
