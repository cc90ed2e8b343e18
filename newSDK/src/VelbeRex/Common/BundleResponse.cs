/*
 * Shape of the server's JSON reply to a bundle upload, carrying ids for the object, its variants
 * and models, and its revision.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex.Common
{
  public class BundleResponse
  {
    public Int32? BimObjectId { get; set; }
    /// <summary>
    /// ScanFolderAsync treats only the value 200 here as success, whatever the HTTP status of the
    /// reply was.
    /// </summary>
    public Int32 Code { get; set; }
    public String Message { get; set; }
    public IEnumerable<VariantDetail> Variants { get; set; }
    public IEnumerable<ModelDetail> Models { get; set; }
    public Revision Revision { get; set; }
  }

  public class VariantDetail
  {
    public Int32? VariantId { get; set; }
    public String VariantValue { get; set; }
  }

  public class ModelDetail
  {
    public Int32? ModelId { get; set; }
    public String ModelName { get; set; }
  }

  public class Revision
  {
    public String Number { get; set; }
    public String Comment { get; set; }
  }
}
