/*
 * Caches fitted calibration functions built from an IACalibration, keyed by polynomial ID. Most
 * IDs get two-dimensional polynomials, and a fixed set of eight gain IDs get three-dimensional
 * Chebyshev series. The Get methods build an entry on first request, and CacheAll rebuilds every
 * entry. Save and Load write or read the raw calibration data of all IDs, so the functions can be
 * rebuilt from a file. An ID whose data is missing is cached as null.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Maths.Functions;
using LanvaVan.Maths.Fit3D;
using LanvaVan.Utils;
using System.Linq;

namespace LanvaVan.Renteria
{
  internal class IACalibrationCache
  {
    #region members
    private IA IA { get; }
    public IACalibration IACalibration { get; }
    internal Dictionary<IACalibration.PolynomialID, Polynomial<double>> PolyNomials { get; set; }
    internal Dictionary<IACalibration.PolynomialID, IFittingFunction3D> ChebyShevs { get; set; }
    #endregion

    public IACalibrationCache(IA ia, IACalibration calibration)
    {
      this.IACalibration = calibration;
      PolyNomials = new Dictionary<IACalibration.PolynomialID, Polynomial<double>>();
      ChebyShevs = new Dictionary<IACalibration.PolynomialID, IFittingFunction3D>();
      this.IA = ia;
    }

    /// <summary>
    /// The ContainsKey check keeps CachePolynomial's Add from throwing on a duplicate key. A null
    /// result means no data existed for the ID, and it is not fetched again.
    /// </summary>
    public Polynomial<double> GetPolyNomial(IACalibration.PolynomialID id)
    {
      if (!PolyNomials.ContainsKey(id))
      {
        CachePolynomial(id);
      }
      return PolyNomials[id];
    }

    public IFittingFunction3D GetChebyShev(IACalibration.PolynomialID id)
    {
      if (!ChebyShevs.ContainsKey(id))
      {
        CacheChebyShev(id);
      }
      return ChebyShevs[id];
    }

    public void Save(string fileName)
    {
      var dataObject = new Dictionary<IACalibration.PolynomialID, object>();
      // Data is read fresh from the calibration rather than from the cache, and IDs without data
      // are stored as null entries.
      PolynomialIDs().ForEach(id => dataObject.Add(id, GetPolynomialData(id)));
      ChebyShevIDs().ForEach(id => dataObject.Add(id, GetChebyshevData(id)));

      SerializeHelper.Serialize(fileName, dataObject);
    }

    public void Load(string fileName)
    {
      // The cache is cleared first because the cache methods add entries and would throw on keys
      // already present. Every ID must exist in the file, since the indexer throws for a missing
      // key.
      ClearCache();
      Dictionary<IACalibration.PolynomialID, object> dataObject = SerializeHelper.Deserialize<Dictionary<IACalibration.PolynomialID, object>>(fileName);
      PolynomialIDs().ForEach(id => CachePolynomial(id, (BaseCalibration.PolynomialData2D)dataObject[id]));
      ChebyShevIDs().ForEach(id => CacheChebyShev(id, (BaseCalibration.PolynomialData3D)dataObject[id]));
    }

    public void CacheAll()
    {
      // Cleared first for the same reason as in Load: Add would throw on IDs already cached.
      ClearCache();
      PolynomialIDs().ForEach(id => CachePolynomial(id));
      ChebyShevIDs().ForEach(id => CacheChebyShev(id));
    }

    internal void ClearCache()
    {
      PolyNomials.Clear();
      ChebyShevs.Clear();
    }

    internal void CachePolynomial(IACalibration.PolynomialID id)
    {
      BaseCalibration.PolynomialData2D data = GetPolynomialData(id);
      CachePolynomial(id, data);
    }

    private BaseCalibration.PolynomialData2D GetPolynomialData(IACalibration.PolynomialID id)
    {
      BaseCalibration.PolynomialData2D data = null;
      try
      {
        // An InvalidOperationException here yields null, which is then cached as a null entry for
        // this ID.
        data = IACalibration.GetPolynomialData((byte)id);
      }
      catch (System.InvalidOperationException)
      {
      }
      return data;
    }

    private void CachePolynomial(IACalibration.PolynomialID id, BaseCalibration.PolynomialData2D data)
    {
      Polynomial<double> p = null;
      if (data != null)
        p = IACalibration.GetPolynomial(data);

      PolyNomials.Add(id, p);
    }

    internal void CacheChebyShev(IACalibration.PolynomialID id)
    {
      BaseCalibration.PolynomialData3D data = GetChebyshevData(id);
      CacheChebyShev(id, data);
    }

    private void CacheChebyShev(IACalibration.PolynomialID id, BaseCalibration.PolynomialData3D data)
    {
      IFittingFunction3D p = null;
      if (data != null)
        p = IACalibration.GetChebyshevSeries(data);

      ChebyShevs.Add(id, p);
    }

    private BaseCalibration.PolynomialData3D GetChebyshevData(IACalibration.PolynomialID id)
    {
      BaseCalibration.PolynomialData3D data = null;
      try
      {
        data = IACalibration.GetChebyshevData((byte)id);
      }
      catch (System.InvalidOperationException)
      {

      }
      return data;
    }

    internal List<IACalibration.PolynomialID> PolynomialIDs()
    {
      // This takes every enum value except NotDefined and the eight Chebyshev IDs, so each ID goes
      // to exactly one of the two caches.
      List<IACalibration.PolynomialID> ids = new List<IACalibration.PolynomialID>((IEnumerable<IACalibration.PolynomialID>)Enum.GetValues(typeof(IACalibration.PolynomialID)));
      List<IACalibration.PolynomialID> chebyIds = ChebyShevIDs();
      return new List<IACalibration.PolynomialID>(ids.Where(id => !chebyIds.Contains(id) &&
              id != IACalibration.PolynomialID.NotDefined));
    }

    internal List<IACalibration.PolynomialID> ChebyShevIDs()
    {
      return new List<IACalibration.PolynomialID>() { IACalibration.PolynomialID.GainRegion1Channel1Modulus, IACalibration.PolynomialID.GainRegion1Channel1Phase, IACalibration.PolynomialID.GainRegion1Channel2Modulus, IACalibration.PolynomialID.GainRegion1Channel2Phase, IACalibration.PolynomialID.GainRegion2Channel1Modulus, IACalibration.PolynomialID.GainRegion2Channel1Phase, IACalibration.PolynomialID.GainRegion2Channel2Modulus, IACalibration.PolynomialID.GainRegion2Channel2Phase };
    }
  }
}
