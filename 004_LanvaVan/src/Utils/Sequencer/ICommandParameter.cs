/*
 * Declares a named command parameter that wraps an IParameter and belongs to an exec command. It
 * carries a unit, a direction and type flags. It can be linked to a source parameter, checked for
 * linkability first, or marked for automatic linking by name. Its value can be read as an object,
 * double, int, string or boolean.
 */
using System.Collections.Generic;
using LanvaVan.Utils.ComponentModel;

#pragma warning disable 1591
namespace LanvaVan.Utils.Sequencer
{
	public interface ICommandParameter : IUriSupport
  {
  	IParameter Parameter{get; set;}
    string PropertyName{ get; set;}
  	string Unit{ get; set;}
		bool CopyUnitWhenLinking{get;set;}
		event ValueChangeEventHandler ValueChanged;
		event ValueChangeEventHandler TextChanged;
    string Name{ get; set;}
    string Text{ get; set;}
    IParameterDirection Direction{ get; set;}
  	IExecCommand Parent{ get; set;}
 
    void LinkTo(ICommandParameter sourceParameter);
    void UnLink();
    void UnLink(object newValue);
    
	bool AutoLinkNeeded{get;set;}
    List<string> AutoLink{ get;}
    bool CanLink(ICommandParameter sourceParameter);
    object Value{ get; set;}
    double ValueAsDouble{get;}
    int ValueAsInt{get;}
    string ValueAsString{get;}
    bool ValueAsBoolean{get;}

  	ParameterType ParameterType{get;set;}
	}
}
#pragma warning restore 1591
