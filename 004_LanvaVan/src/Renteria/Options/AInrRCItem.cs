/*
 * Keeps an editable copy of one automatic integration option's time constant range, labelled with
 * its module's display name for use in a property grid. The constructor copies both limits from
 * the option. Edits stay local until UpdateInternalAutomaticCurrentranging writes them back to
 * ACR.
 */
using System.ComponentModel;

namespace LanvaVan.Renteria.Options
{
  public class AInrRCItem
  {
    private readonly HRenteriaModuleBase _module;

    /// <summary>Highest allowable time constant.</summary>
    [DisplayName("Highest time constant")]
    [Description("Select the highest time constant for automatic time constant ranging")]
    public I20.IntegrationTimeDef HighestTimeConstant { get; set; } = I20.IntegrationTimeDef.I10s;

    /// <summary>Lowest allowable time constant.</summary>
    [DisplayName("Lowest time constant")]
    [Description("Select the lowest time constant for automatic time constant ranging")]
    public I20.IntegrationTimeDef LowestTimeConstant { get; set; } = I20.IntegrationTimeDef.I10ms;

    /// <summary>
    /// The initial values are copied from aIntRC, so the defaults declared on the two properties
    /// are always overwritten here.
    /// </summary>
    public AInrRCItem(HRenteriaModuleBase module, HOptionAutomaticIntegrationRC aIntRC)
    {
      this._module = module;
      this.Text = ResourceText.GetDisplayName((HEIObjectBase) module);
      this.ACR = aIntRC;
      this.HighestTimeConstant = aIntRC.HighestTimeConstant;
      this.LowestTimeConstant = aIntRC.LowestTimeConstant;
    }

    [Browsable(false)]
    public HRenteriaModuleBase RenteriaModule
    {
      get
      {
        return this._module;
      }
    }

    [Browsable(false)]
    public string Text { get; }

    /// <summary>
    /// Must be called to commit grid edits; until then the option keeps its previous limits.
    /// </summary>
    public void UpdateInternalAutomaticCurrentranging()
    {
      this.ACR.HighestTimeConstant = this.HighestTimeConstant;
      this.ACR.LowestTimeConstant = this.LowestTimeConstant;
    }

    [Browsable(false)]
    public HOptionAutomaticIntegrationRC ACR { get; set; }

    /// <summary>
    /// Lists and combo boxes show the module's display name.
    /// </summary>
    public override string ToString()
    {
      return this.Text;
    }
  }
}
