/*
 * Flattens several titled child adapters into one list, where each section takes one header row
 * followed by its child's rows. Each position is resolved by walking the sections in key order and
 * subtracting each section's size (child count plus one) until the position falls inside a
 * section. Headers are drawn by an ArrayAdapter of the titles, use view type 0 and are disabled.
 * Child view types are offset so that types from different sections stay distinct.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace Renvedor.Mobile.AL.Campground
{
  class SeparatedListAdapter : BaseAdapter
  {
    public ArrayAdapter<string> _adHeaders; 
    /// <summary>
    /// Header rows use view type 0; child types are numbered from 1.
    /// </summary>
    public static int TYPE_SECTION_HEADER = 0; 

    /// <summary>
    /// Keyed by section title, so titles must be unique; Dictionary.Add throws on a duplicate.
    /// </summary>
    Dictionary<string, BaseAdapter> _dAdapters = 
      new Dictionary<string, BaseAdapter>(); 
    List<Renvedor.Mobile.Models.CampgroundFilter> _lList = new List<Renvedor.Mobile.Models.CampgroundFilter>(); 
    Context _cContext;
    LayoutInflater _liInflater;
    public event EventHandler<CampFilterDeletedEventArgs> OnFilterDeleted = delegate { };

    public SeparatedListAdapter(Context cContext) 
    { 
      _cContext = cContext; 
      _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
      _adHeaders = new ArrayAdapter<string>(cContext, Android.Resource.Layout.SimpleListItem1);
    } 

    public void AddSection(string sSection, BaseAdapter baAdapter) 
    { 
      _adHeaders.Add(sSection); 
      _dAdapters.Add(sSection, baAdapter); 
    } 

    /// <summary>
    /// Example: sections A (2 items) and B (3 items). Position 3 minus A's size 3 gives 0, which is
    /// B's header, drawn with _adHeaders index 1. Position 4 gives 1, which is B's child row 0.
    /// Positions past the end return null.
    /// </summary>
    public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent) 
    { 
      // let the adapters handle as needed 
      View oView = null; 

      int iSection = 0; 

      foreach (string sSection in _dAdapters.Keys) 
      { 
        BaseAdapter oAdapter = _dAdapters[sSection]; 
        int iSize = oAdapter.Count + 1; 

        if (iPosition == 0) 
        { 
          oView = _adHeaders.GetView (iSection, vConvertView, vgParent); 
          return oView; 
        } 
        else if (iPosition < iSize)
        { 
          oView = oAdapter.GetView(iPosition - 1, vConvertView, vgParent); 
          return oView; 
        } 
        else
        { 
          iPosition = iPosition - iSize; 
          iSection++; 
        }  
      } 
      return oView; 
    } 

    public override long GetItemId(int iPosition) 
    {
      return iPosition; 
    } 

    /// <summary>
    /// Each section counts one header plus its child's rows, so sections of 2 and 3 items total 7.
    /// </summary>
    public override int Count 
    { 
      get 
      {
        // total together all sections 
        int iTotal = 0; 
        
        foreach (BaseAdapter baAdapter in _dAdapters.Values) 
        {
          iTotal = iTotal + baAdapter.Count + 1; 
        }  
        return iTotal; 
      }
    } 

    /// <summary>
    /// One type for headers, plus the sum of every child's type count.
    /// </summary>
    public override int ViewTypeCount 
    {
      get
      {
      int iTotal = 1; 

      foreach (BaseAdapter baAdapter in _dAdapters.Values) 
      { 
        iTotal = iTotal + baAdapter.ViewTypeCount; 
      } 

      return iTotal; 
      }
    } 

    /// <summary>
    /// iStart offsets each section's child types. If A has 1 type and B has 2, B's child type 1
    /// maps to 1 + 1 + 1 = 3. Positions past the end give -1.
    /// </summary>
    public override int GetItemViewType(int iPosition) 
    { 
      int iStart = 1; 

      foreach (string sSection in _dAdapters.Keys) 
      { 
        BaseAdapter baAdapter = _dAdapters[sSection]; 
        int iSize = baAdapter.Count + 1; 

        // check if position inside this section 
        if (iPosition == 0) 
        { 
          return TYPE_SECTION_HEADER; 
        } 
        else if (iPosition < iSize)
        {
          return iStart + baAdapter.GetItemViewType(iPosition - 1); 
        } 
        else
        { 
          iPosition = iPosition - iSize; 
          iStart = iStart + baAdapter.ViewTypeCount; 
        } 
      } 
      return -1; 
    } 

    public override bool AreAllItemsEnabled()
    {
      // Not selectable
      return false; 
    }

    /// <summary>
    /// Only header rows are disabled; every child row stays clickable.
    /// </summary>
    public override bool IsEnabled(int iPosition) 
    { 
      return (GetItemViewType(iPosition) != TYPE_SECTION_HEADER); 
    }

    public override Java.Lang.Object GetItem(int iPosition) 
    { 
      foreach (string sSection in _dAdapters.Keys) 
      { 
        BaseAdapter baAdapter = _dAdapters[sSection]; 
        int iSize = baAdapter.Count + 1; 

        // check if position inside this section 
        if (iPosition == 0) 
        {
          // Header positions yield the section title, converted to a Java object.
          return sSection; 
        }  
        else if (iPosition < iSize) 
        {
          return baAdapter.GetItem(iPosition - 1); 
        } 
        else
        {
          iPosition = iPosition - iSize; 
        } 
      } 
      return null; 
    } 
  } 
}
