/*
 * Keeps a small group of command parameters consistent with one another. When one parameter raises
 * ValueChanged, the calculator delegate at the same index in a parallel list recomputes the
 * others. SetDependancies swaps both lists and moves the event subscription from the old
 * parameters to the new ones. The handler uses the _updating flag to ignore the events that its
 * own writes cause, and switches UseEmbeddedValue off on CommandHParameter entries while a
 * calculator runs. It then restores those flags and raises ValuesChanged. The static calculators
 * expect a list of exactly three parameters in a fixed order.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
   [Serializable]
   public class CommandParameterDependancy
   {
      /// <summary>
      /// Set while the lists are swapped and while a calculator runs, so ValueChanged events caused
      /// by the calculator's own writes return early instead of recursing.
      /// </summary>
      [NonSerialized]
      private bool _updating;

      // listparams that depend on eachother
      [NonSerialized]
      private List<ICommandParameter> _commandparameters = new List<ICommandParameter>();

      // list of C# delegates that describe the relation between values
      [NonSerialized]
      private List<CalculateParameter> _calculators = new List<CalculateParameter>();

      /// <summary>
      /// Receives a copy of the parameter list, so a calculator can write values but cannot change
      /// which parameters belong to the group.
      /// </summary>
      public delegate void CalculateParameter(List<ICommandParameter> values);

      /// <summary>
      /// Layout is [0] scan rate, [1] step, [2] interval; for example, a step of 0.00244 and an
      /// interval of 0.1 give a rate of 0.0244.
      /// </summary>
      public static void CalculateScanRate(List<ICommandParameter> values)
      {
         ICommandParameter parameter = values[1];
         double step = values[1].ValueAsDouble;

         // When the step's parent supports discrete steps, its discrete step replaces the entered
         // value in the calculation, though values[1] itself is not rewritten.
         var discreteStepParameter = parameter.Parent as IDiscreteStepSupport;
         if (discreteStepParameter != null)
         {
            step = discreteStepParameter.GetDiscreteStep();
         }

         values[2].Value = Math.Abs(values[2].ValueAsDouble); // Always I Range ( seconds )
         values[0].Value = Math.Abs(step / values[2].ValueAsDouble); // Always scan rate
      }

      /// <summary>
      /// Recomputes step = rate * interval but keeps the sign the step had before: rate -0.1, step
      /// -0.002 and interval 0.02 become 0.1, -0.002 and 0.02.
      /// </summary>
      public static void CalculateStep(List<ICommandParameter> values)
      {
         // Read before values[1] is overwritten, because the product of two absolute values is
         // never negative; an old step of 0 gives sign 0 and leaves the product positive.
         int signOfEnd = Math.Sign(values[1].ValueAsDouble);

         values[0].Value = Math.Abs(values[0].ValueAsDouble);
         values[2].Value = Math.Abs(values[2].ValueAsDouble);
         values[1].Value = Convert.ToDouble(values[0].ValueAsDouble * values[2].ValueAsDouble);

         if (signOfEnd == 1)
            values[1].Value = Math.Abs(values[1].ValueAsDouble);
         else if (signOfEnd == -1)
            values[1].Value = Math.Abs(values[1].ValueAsDouble) * -1;
      }

      /// <summary>
      /// Same as CalculateStep without restoring the sign, so the step always comes out
      /// non-negative.
      /// </summary>
      public static void CalculateStepAbsolute(List<ICommandParameter> values)
      {
         values[0].Value = Math.Abs(values[0].ValueAsDouble);
         values[2].Value = Math.Abs(values[2].ValueAsDouble);
         values[1].Value = Convert.ToDouble(values[0].ValueAsDouble * values[2].ValueAsDouble);
      }

      /// <summary>
      /// Layout here is [0] interval, [1] step, [2] rate. The interval is raised to a floor
      /// proportional to |step|, so a clamped rate always works out to 2147483647 / 1E6 ≈ 2147.48.
      /// For example, step 0.00244 and interval 1E-9 give a floor of about 1.136E-6 and that rate.
      /// </summary>
      public static void CalculateIntervalTime(List<ICommandParameter> values)
      {
         ICommandParameter parameter = values[1];
         double step = values[1].ValueAsDouble;

         var discreteStepParameter = parameter.Parent as IDiscreteStepSupport;
         if (discreteStepParameter != null)
         {
            step = discreteStepParameter.GetDiscreteStep();
         }

         double imstMin = Math.Abs(step * 1E6 / 2147483647.0);
         values[0].Value = Math.Max(imstMin, Math.Abs(values[0].ValueAsDouble));
         values[2].Value = Math.Abs(step / values[0].ValueAsDouble);
      }

      public CommandParameterDependancy(List<ICommandParameter> commandparameters, List<CalculateParameter> calculators)
      {
         SetDependancies(commandparameters, calculators);
      }

      private List<ICommandParameter> CommandParameters
      {
         get { return _commandparameters; }
         set { _commandparameters = value; }
      }

      private List<CalculateParameter> Calculators
      {
         get { return _calculators; }
         set { _calculators = value; }
      }

      /// <summary>
      /// Non-serialized fields come back null after deserialization, so both lists are recreated
      /// empty; no parameter is subscribed until SetDependancies is called again.
      /// </summary>
      [System.Runtime.Serialization.OnDeserialized]
      private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
      {
         _commandparameters = new List<ICommandParameter>();
         _calculators = new List<CalculateParameter>();
      }

      /// <summary>
      /// Detaches from the current parameters before replacing them, so old parameters no longer
      /// trigger calculators; the lists are stored by reference, not copied.
      /// </summary>
      public void SetDependancies(List<ICommandParameter> commandparameters, List<CalculateParameter> calculators)
      {
         UnsubscribeToEvents();
         _updating = true;
         _commandparameters = commandparameters;
         _calculators = calculators;
         _updating = false;
         SubscribeToEvents();
      }

      /// <summary>
      /// Removing a newly built delegate works because delegates compare equal when they have the
      /// same target and method.
      /// </summary>
      public void UnsubscribeToEvents()
      {
         foreach (ICommandParameter lp in CommandParameters)
         {
            lp.ValueChanged -=
                new ValueChangeEventHandler(Value_ValueChanged);
         }
      }

      /// <summary>
      /// Not idempotent: calling this twice without unsubscribing makes the handler run twice for
      /// each change.
      /// </summary>
      public void SubscribeToEvents()
      {
         foreach (ICommandParameter lp in CommandParameters)
         {
            lp.ValueChanged +=
               new ValueChangeEventHandler(Value_ValueChanged);
         }
      }

      /// <summary>
      /// The field: target keeps subscribers of this event out of serialization.
      /// </summary>
      [field: NonSerialized]
      public event EventHandler ValuesChanged;

      protected virtual void OnValuesChanged(EventArgs e)
      {
         if (ValuesChanged != null)
            ValuesChanged(this, e);
      }

      void Value_ValueChanged(object sender, ValueChangeEventArgs e)
      {
         if (_updating)
            return;

         var changedParameter = sender as ICommandParameter;
         if (changedParameter == null)
         {
            return;
         }

         // Remembers each CommandHParameter's original UseEmbeddedValue; each one may appear only
         // once in the list, because Dictionary.Add throws on a duplicate key.
         var usedEmbeddedValue = new Dictionary<CommandHParameter, bool>();

         try
         {
            _updating = true;

            foreach (ICommandParameter lp in CommandParameters)
            {
               var ctp = lp as CommandHParameter;
               if (ctp != null)
               {
                  usedEmbeddedValue.Add(ctp, ctp.HParameter.UseEmbeddedValue);
                  ctp.HParameter.UseEmbeddedValue = false;
               }

            }
            // LastIndexOf chooses the calculator, so if the same parameter appears twice, the
            // later index wins.
            Calculators[CommandParameters.LastIndexOf(changedParameter)]
               .Invoke(new List<ICommandParameter>(CommandParameters));

         }
         catch (System.OverflowException)
         {
            if (e.OldValue != null)
               changedParameter.Value = e.OldValue;
         }
         catch (System.FormatException)
         {
            if (e.OldValue != null)
               changedParameter.Value = e.OldValue;
         }
         finally
         {
            // Runs even after a failed calculation. Each entry that originally used the embedded
            // value is synced to the embedded value, if connected, before its flag is restored.
            // Then _updating is cleared and ValuesChanged is raised.
            foreach (CommandHParameter ctp in usedEmbeddedValue.Keys)
            {
               if (usedEmbeddedValue[ctp])
               {
                  if (ctp.HParameter.IsConnected)
                     ctp.HParameter.SyncHostToEmbedded();
               }
               ctp.HParameter.UseEmbeddedValue = usedEmbeddedValue[ctp];
            }
            _updating = false;
            OnValuesChanged(EventArgs.Empty);
         }
      }
   }
}
