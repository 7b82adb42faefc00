/*
 * Sets up and serves design calculations for one country and region. Each constructor stores the
 * log writer, calling system, calling device and custom file data in static members of
 * designITLists, then calls ChangeLocation. ChangeLocation fills in the region, settings, product
 * collection, installation notes, client products and resource managers, so it must finish before
 * any factory method runs. The factory methods validate their inputs and then build scenario,
 * engineered, simple and hole design objects from the current country, region and product
 * collection. Only the scenario and simple designs are kept in fields; the list properties query
 * designITLists again on every read.
 */
using System;
using Newtonsoft.Json;
using System.Resources;
using brileVik.Resources;
using solsaFen.Engineering_Simple;
using solsaFen.Parameters;
using solsaFen.Members;
using System.IO;

namespace solsaFen
{
    public class calsavikCS_Analysis
    {
        /// <summary>
        /// Assigned by CreateScenarioMember and CreateBeamMember and read through ScenarioMember.
        /// CloneScenarioMember returns its copy without storing it here.
        /// </summary>
        private calsavikCS_ScenarioDesign mScenarioMember; // the Scenario Member being analysed
        /// <summary>
        /// Stays null until one of the CreateSimpleDesign overloads runs, and each call replaces
        /// it.
        /// </summary>
        private solsaFen.Engineering_Simple.calsavikCS_SimpleDesign mSimpleDesign;

        /// <summary>
        /// ChangeLocation replaces this with a new calsavikCS_Settings, so GLTAA values set through
        /// the properties below are lost when the location changes.
        /// </summary>
        private calsavikCS_Settings mSettings;
        private calsavikEnumCountry mCountry;
        private calsavikCS_Region mRegion;
        /// <summary>
        /// ChangeLocation rebuilds this for the new country and region, and
        /// DoSetClientResourcesPath then adds client products to it. Because the setter allows
        /// replacement, later factory calls pass on whatever collection is here.
        /// </summary>
        private calsavikColl_Products mProductCollection = null;
        /// <summary>
        /// Looks up the "COMPANY_NAME" string for the given user context and passes this instance
        /// so the lookup can use its location.
        /// </summary>
        public string CompanyName(calsavikEnumUserContext UserContext)
        {
            return calsavikCS_GlobalProcedures.GetStringForContext(UserContext, this, "COMPANY_NAME");
        }

        public string TradingName(calsavikEnumUserContext UserContext)
        {
            return calsavikCS_GlobalProcedures.GetStringForContext(UserContext, this, "TRADING_NAME");
        }

        /// <summary>
        /// JsonIgnore keeps these location-derived values out of Json.NET output. Settings,
        /// BracketCollection, PlywoodCollection and SnowZoneCollection have no such attribute.
        /// </summary>
        [JsonIgnore]
        public calsavikEnumCountry Country { get { return mCountry; } }
        [JsonIgnore]
        public calsavikCS_Region Region { get { return mRegion; } }

        /// <summary>
        /// The description text is keyed by country alone; the region plays no part.
        /// </summary>
        [JsonIgnore]
        public string UIWindDescription { get { return calsavikCS_GlobalProcedures.GetStringForCountry(mCountry, this, "WINDDESC"); } }
        [JsonIgnore]
        public string UISnowDescription { get { return calsavikCS_GlobalProcedures.GetStringForCountry(mCountry, this, "SNOWDESC"); } }

        /// <summary>
        /// Every read asks designITLists again with the current country and region, so results
        /// follow ChangeLocation with no caching in this class.
        /// </summary>
        [JsonIgnore]
        public calsavikColl_WindClasses WindClassCollection { get { return designITLists.VARIOUSLISTS.GetWindClassList(mCountry, mRegion); } }
        /// <summary>
        /// Brackets are looked up by country only, unlike the plywood and snow zone lists beside
        /// it.
        /// </summary>
        public calsavikColl_Brackets BracketCollection { get { return designITLists.VARIOUSLISTS.GetBracketList(mCountry); } }
        public calsavikColl_Sections PlywoodCollection { get { return designITLists.VARIOUSLISTS.GetPlyWoodSections(mCountry, mRegion); } }
        public calsavikColl_SnowZones SnowZoneCollection { get { return designITLists.VARIOUSLISTS.GetSnowZoneList(mCountry, mRegion); } }
        [JsonIgnore]
        public calsavikColl_LiveLoads LiveLoadCollection { get { return designITLists.VARIOUSLISTS.GetLiveLoadList(mCountry); } }

        [JsonIgnore]
        public calsavikColl_Products ProductCollection
        {
            get { return mProductCollection; }
            set { mProductCollection = value; }
        }

        [JsonIgnore]
        public calsavikCS_ScenarioDesign ScenarioMember
        {
            get
            {
                return mScenarioMember;
            }
        }

        [JsonIgnore]
        public calsavikCS_SimpleDesign SimpleDesign
        {
            get
            {
                return mSimpleDesign;
            }
        }

        [JsonIgnore]
        public calsavikColl_InstallNotes AllInstallationNotes
        {
            get
            {
                return designITLists.ALLINSTALLATIONNOTES(mCountry);
            }
        }

        /// <summary>
        /// Sheets are chosen by country and usage; the current region is not used.
        /// </summary>
        public calsavikColl_FloorSheets AllSheets(calsavikCS_FloorSheet.eUsage usage)
        {
            return designITLists.VARIOUSLISTS.GetFloorSheetList(mCountry, usage);
        }

        /// <summary>
        /// Reads and writes through mSettings, so assigning Settings or calling ChangeLocation
        /// replaces the value seen here.
        /// </summary>
        public calsavikEnum_GLTAAServiceabilityCriteria GLTAAServiceabilityCriteria 
        { 
            get { return this.mSettings.GLTAAServiceabilityCriteriaEnum; }
            set { this.mSettings.GLTAAServiceabilityCriteriaEnum = value; } 
        }

        public calsavikEnum_GLTAAServiceClass GLTAAServiceClass 
        {
            get { return this.mSettings.GLTAAServiceClassEnum; }
            set { this.mSettings.GLTAAServiceClassEnum = value; }
        }

        /// <summary>
        /// Assigning an object replaces the one ChangeLocation built. If null is assigned, the
        /// GLTAA properties throw on their next use.
        /// </summary>
        public calsavikCS_Settings Settings
        {
            get { return mSettings; }
            set { mSettings = value; }
        }

        /// <summary>
        /// Reads static designITLists state, so it shows the system passed to whichever constructor
        /// ran last, not necessarily this instance's.
        /// </summary>
        [JsonIgnore]
        public calsavikEnumSystem CallingSystem
        {
            get
            {
                return designITLists.CallingSystem;
            }
        }

        /// <summary>
        /// Initalises the calsavikCS_Analysis class with the Job data (unit system, wind region, building type)
        /// </summary>
        /// <param name="job"></param>
        public calsavikCS_Analysis(calsavikCS_Job job, calsavikEnumSystem CallingSystem, calsavikEnumDevice CallingDevice, calsavikCS_CustomFileData customfiledata = null, StreamWriter LogWriter = null)
        {
            try
            {
                // The shared context is stored before ChangeLocation runs, because ChangeLocation
                // reads CustomFileData and creates an empty one if none was given.
                designITLists.LOGWRITER = LogWriter;
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Start", "");
                designITLists.CallingSystem = CallingSystem;
                designITLists.CallingDevice = CallingDevice;
                designITLists.CustomFileData = customfiledata;
                // A custom-exception failure gets this constructor's name added to its trace and
                // is rethrown. Any other exception is wrapped in a calsavikCS_Exception.
                this.ChangeLocation(job.ProjectCountry, job.ProjectRegion);
            }
            catch (calsavikCS_Exception cex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "CALSAVIK Error", cex.Message);
                // The existing exception is rethrown with this constructor's name added to its
                // trace rather than wrapped again.
                throw cex.AddTrace("calsavikCS_Analysis");
            }
            catch (Exception ex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Error", ex.Message);
                // Other exceptions are wrapped in a calsavikCS_Exception so callers see a single
                // exception type.
                throw new calsavikCS_Exception(ex, "calsavikCS_Analysis"); ;
            }
        }

        /// <summary>
        /// Initalises the calsavikCS_Analysis class with the Country
        /// </summary>
        /// <param name="Country"></param>
        public calsavikCS_Analysis(calsavikEnumCountry Country, calsavikEnumSystem CallingSystem, calsavikEnumDevice CallingDevice, calsavikCS_CustomFileData customfiledata = null, StreamWriter LogWriter = null)
        {
            try
            {
                designITLists.LOGWRITER = LogWriter;
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Start", "");
                designITLists.CallingSystem = CallingSystem;
                designITLists.CallingDevice = CallingDevice;
                designITLists.CustomFileData = customfiledata;
                // Passing a null region makes ChangeLocation choose the country's "All" region.
                this.ChangeLocation(Country, (calsavikCS_Region)null);
            }
            catch (calsavikCS_Exception cex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "CALSAVIK Error", cex.Message);
                throw cex.AddTrace("calsavikCS_Analysis");
            }
            catch (Exception ex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Error", ex.Message);
                throw new calsavikCS_Exception(ex, "calsavikCS_Analysis"); ;
            }
        }

        public calsavikCS_Analysis(string Country, calsavikEnumSystem CallingSystem, calsavikEnumDevice CallingDevice, calsavikCS_CustomFileData customfiledata = null, StreamWriter LogWriter = null)
        {
            try
            {
                designITLists.LOGWRITER = LogWriter;
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Start", "");
                // Any text that does not start with "AUS" after upper-casing maps to NewZealand.
                // For example, "Australia" gives Australia, while "nz" or "" gives NewZealand. A
                // null string fails at ToUpper, and the general catch wraps that error.
                calsavikEnumCountry cntry = calsavikEnumCountry.NewZealand;
                if (Country.ToUpper().StartsWith("AUS"))
                    cntry = calsavikEnumCountry.Australia;
                designITLists.CallingSystem = CallingSystem;
                designITLists.CallingDevice = CallingDevice;
                designITLists.CustomFileData = customfiledata;
                this.ChangeLocation(cntry, (calsavikCS_Region)null);
            }
            catch (calsavikCS_Exception cex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "CALSAVIK Error", cex.Message);
                throw cex.AddTrace("calsavikCS_Analysis");
            }
            catch (Exception ex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Error", ex.Message);
                throw new calsavikCS_Exception(ex, "calsavikCS_Analysis"); ;
            }
        }

        public calsavikCS_Analysis(calsavikEnumCountry Country, calsavikCS_Region Region, calsavikEnumSystem CallingSystem, calsavikEnumDevice CallingDevice, calsavikCS_CustomFileData customfiledata = null, StreamWriter LogWriter = null)
        {
            try
            {
                designITLists.LOGWRITER = LogWriter;
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Start", "");
                designITLists.CallingSystem = CallingSystem;
                designITLists.CallingDevice = CallingDevice;
                designITLists.CustomFileData = customfiledata;
                // A null Region here behaves like the country-only constructor.
                this.ChangeLocation(Country, Region);
            }
            catch (calsavikCS_Exception cex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "CALSAVIK Error", cex.Message);
                throw cex.AddTrace("calsavikCS_Analysis");
            }
            catch (Exception ex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ctor", "Error", ex.Message);
                throw new calsavikCS_Exception(ex, "calsavikCS_Analysis"); ;
            }
        }

        /// <summary>
        /// Change the location, thereby forcing all Products, Wind Classes, etc to update
        /// </summary>
        /// <param name="NewCountry">New Country</param>
        public void ChangeLocation(calsavikEnumCountry NewCountry)
        {
            // Passes a null region so the country's "All" region is used.
            this.ChangeLocation(NewCountry, (calsavikCS_Region)null);
        }
        /// <summary>
        /// The steps run in dependency order: country and region first, then the settings and
        /// products built from them, then client products added to that product collection, then
        /// the resource managers.
        /// </summary>
        public void ChangeLocation(calsavikEnumCountry NewCountry, calsavikCS_Region newRegion)
        {
            try
            {
                // An empty CustomFileData gets past SetClientResourcesPath's null check.
                // DoSetClientResourcesPath then finds no path and leaves the client folder
                // unchanged.
                if (designITLists.CustomFileData == null)
                    designITLists.CustomFileData = new calsavikCS_CustomFileData();

                calsavikCS_GlobalProcedures.AddToLog("ChangeLocation", "Start", "");
                mCountry = NewCountry;
                // With no region given, the region collection for the new country supplies its
                // "All" entry.
                if (newRegion == null)
                {
                    calsavikColl_Regions coll = new calsavikColl_Regions(NewCountry);
                    newRegion = coll.GetItem("All", true);
                }
                mRegion = newRegion; 
                // Runs after mRegion is set, because the settings are built from both country and
                // region.
                mSettings = new calsavikCS_Settings(this.mCountry, this.mRegion);
                calsavikCS_GlobalProcedures.AddToLog("ChangeLocation", "mSettings assigned", "");

                // NewCountry and newRegion are equal to mCountry and mRegion at this point, so the
                // products match the stored location.
                mProductCollection = new calsavikColl_Products(NewCountry, newRegion);
                calsavikCS_GlobalProcedures.AddToLog("ChangeLocation", "ProductCollection", this.mProductCollection.Count.ToString() + " products");

                designITLists.SETALLINSTALLATIONNOTES(this.mCountry);
                // The Country property already returns the new mCountry, so the logged count is
                // for the notes just set.
                calsavikCS_GlobalProcedures.AddToLog("ChangeLocation", "ALLINSTALLATIONNOTES", designITLists.ALLINSTALLATIONNOTES(Country).Count.ToString() + " notes");

        // Must come after mProductCollection is rebuilt, because client products are added to the
        // new collection.
        this.SetClientResourcesPath();

                // Both resource managers look up embedded resources in the assembly that holds
                // this object's runtime type.
                designITLists.STRINGSFORDCERT = new System.Resources.ResourceManager("brileVik.Resources.DesignCert", System.Reflection.IntrospectionExtensions.GetTypeInfo(GetType()).Assembly);
                designITLists.STRINGSFORALL = new System.Resources.ResourceManager("brileVik.Resources.StringsForAll", System.Reflection.IntrospectionExtensions.GetTypeInfo(GetType()).Assembly);
            }
            catch (calsavikCS_Exception ex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ChangeLocation", "CALSAVIK Error", ex.Message);
                throw ex.AddTrace("ChangeLocation");
            }
            catch (Exception ex)
            {
                calsavikCS_GlobalProcedures.AddToLog("ChangeLocation", "Error", ex.Message);
                throw new calsavikCS_Exception(ex, "ChangeLocation");
            }
        }

        /// <summary>
        /// Runs DoSetClientResourcesPath on a separate Task and blocks until it finishes, so the
        /// work completes before ChangeLocation goes on. Any exception from the task or the wait is
        /// discarded, and ChangeLocation carries on without client products.
        /// </summary>
        private void SetClientResourcesPath()
        {
            if (designITLists.CustomFileData == null) return;
            try
            {
                System.Threading.Tasks.Task T = new System.Threading.Tasks.Task(this.DoSetClientResourcesPath);
                T.Start();
                T.Wait(); ;
            }
            catch (Exception)
            {
            }
        }
        private void DoSetClientResourcesPath()
        {
            try
            {
                // A null, empty or whitespace path leaves CLIENTRESOURCEFOLDER as it was and adds
                // no client products.
                if (!string.IsNullOrWhiteSpace(designITLists.CustomFileData.CustomFilesPath))
                {
                    designITLists.CLIENTRESOURCEFOLDER = new DirectoryInfo(designITLists.CustomFileData.CustomFilesPath);
                    // Assumes ChangeLocation has already built mProductCollection. If it is null,
                    // the resulting exception is swallowed below.
                    this.mProductCollection.GetClientProducts();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Creates a Scenario Design Member of the Class based on the parameters passed in
        /// </summary>
        /// <param name="TotalLength">Length in current Unit System</param>
        /// <param name="ProductAndSection">Product and Section required</param>
        /// <param name="Spacing">Spacing in current system</param>
        /// <param name="WindClass">Wind Class required</param>
        /// <param name="Snow">Snow Load required</param>
        /// <param name="Settings">Member Settings required</param>
        /// <returns>A Scenario Design Member Analysis object</returns>
        public calsavikCS_ScenarioDesign CreateScenarioMember(float TotalLength, calsavikCS_ProductAndSection ProductAndSection, int Spacing, 
                    calsavikCS_WindClass WindClass, calsavikCS_SnowLoad Snow, calsavikCS_Settings Settings)
        {
            // The float-to-decimal cast happens outside any try block. A NaN, infinite or
            // out-of-range float therefore surfaces as a plain OverflowException rather than a
            // calsavikCS_Exception.
            return CreateScenarioMember((decimal)TotalLength, ProductAndSection, Spacing, WindClass, Snow, Settings);
        }
        /// <summary>
        /// Spacing is checked before length, so the first bad value decides the error. Country,
        /// region and product collection come from this instance, and the result replaces
        /// mScenarioMember.
        /// </summary>
        public calsavikCS_ScenarioDesign CreateScenarioMember(decimal TotalLength, calsavikCS_ProductAndSection ProductAndSection, int Spacing, 
                    calsavikCS_WindClass WindClass, calsavikCS_SnowLoad Snow, calsavikCS_Settings Settings)
        {
            try
            {
                ValidateSpacing(Spacing);
                ValidateTotalLength(TotalLength);
                this.mScenarioMember = new calsavikCS_ScenarioDesign(this.mCountry, this.mRegion, this.mProductCollection,
                                                     TotalLength, ProductAndSection, Spacing, WindClass, Snow, Settings);
                return this.mScenarioMember;
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateScenarioMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateScenarioMember");
            }
        }
        /// <summary>
        /// This overload has no try block, so a validation failure surfaces as a bare
        /// calsavikCS_Exception without a CreateScenarioMember trace. An int length survives the
        /// int, float and decimal conversions exactly in the 50 to 15000 range.
        /// </summary>
        public calsavikCS_ScenarioDesign CreateScenarioMember(int TotalLength, int NumSections, calsavikCS_Product Product, calsavikCS_Section Section, 
                    int Spacing, calsavikCS_WindClass WindClass, calsavikCS_SnowLoad Snow, calsavikCS_Settings Settings)
        {
            // The length is checked here and checked again in the decimal overload after the float
            // conversion; an int from 50 to 15000 passes both checks.
            ValidateSpacing(Spacing);
            ValidateTotalLength((decimal)TotalLength);
            // Accepts 1 to 5 sections inclusive.
            ValidateNumSections(NumSections);
            calsavikCS_ProductAndSection PaS = new calsavikCS_ProductAndSection(mCountry, mRegion, NumSections, Product, Section);
            return CreateScenarioMember((float)TotalLength, PaS, Spacing, WindClass, Snow, Settings);
        }
        /// <summary>
        /// The copy uses this instance's country, region, products and Settings rather than the
        /// original's settings. The product and section are cloned from the argument. It is not
        /// stored in mScenarioMember, and errors are traced under "CreateScenarioMember".
        /// </summary>
        public calsavikCS_ScenarioDesign CloneScenarioMember(calsavikCS_ScenarioDesign OrigDesign, calsavikCS_ProductAndSection inProductAndSection)
        {
            try
            {
                calsavikCS_ScenarioDesign NewDesign = new calsavikCS_ScenarioDesign(this.mCountry, this.mRegion, this.mProductCollection,
                                                     OrigDesign.TotalLength, inProductAndSection.Clone(), 
                                                     OrigDesign.Spacing, OrigDesign.WindClass, OrigDesign.SnowLoad, this.Settings);
                // Ceiling attachment is copied directly, while loads and span supports are cloned
                // so that later edits to the copy do not touch OrigDesign's lists.
                NewDesign.CeilingAttached = OrigDesign.CeilingAttached;
                NewDesign.AllLoads = OrigDesign.AllLoads.Clone();
                NewDesign.SpanSupportList = OrigDesign.SpanSupportList.Clone();
                return NewDesign;
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateScenarioMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateScenarioMember");
            }
        }

        /// <summary>
        /// Creates and assigns a new Design Member Analysis object of Beam
        /// </summary>
        public calsavikCS_ScenarioDesign CreateBeamMember(decimal TotalLength, calsavikCS_ProductAndSection ProductAndSection,
                                                    calsavikCS_WindClass WindClass, calsavikCS_SnowLoad Snow, calsavikCS_Settings Settings)
        {
            try
            {
                ValidateTotalLength((decimal)TotalLength);
                mScenarioMember = new calsavikCS_ScenarioDesign(mCountry, mRegion, mProductCollection,
                                                     TotalLength, ProductAndSection, 0, WindClass, Snow, Settings);
                return mScenarioMember;
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateScenarioMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateScenarioMember");
            }
        }

        /// <summary>
        /// Creates a new Engineered Design Member Analysis object
        /// </summary>
        public calsavikCS_EngineeredDesign CreateEngineeredMember(decimal TotalLength, calsavikCS_ProductAndSection ProductAndSection,
                calsavikCS_WindClass WindClass, calsavikCS_SnowLoad Snow, calsavikCS_Settings Settings)
        {
            // The result is returned but not kept in any field of this class.
            try
            {
                ValidateTotalLength((decimal) TotalLength);
                return new calsavikCS_EngineeredDesign(this.mProductCollection, mCountry,
                                                    TotalLength, ProductAndSection, WindClass, Snow, Settings);
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateEngineeredMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateEngineeredMember");
            }
        }

        /// <summary>
        /// Checks length before section count, then builds the product and section for the current
        /// location. This overload takes no wind or snow arguments and passes none to the design.
        /// </summary>
        public calsavikCS_EngineeredDesign CreateEngineeredMember(decimal TotalLength, int NumSections, calsavikCS_Product Product, calsavikCS_Section Section, 
                                                            calsavikCS_Settings Settings)
        {
            try
            {
                ValidateTotalLength((decimal)TotalLength);
                ValidateNumSections(NumSections);
                calsavikCS_ProductAndSection PaS = new calsavikCS_ProductAndSection(mCountry, mRegion, NumSections, Product, Section);
                return new calsavikCS_EngineeredDesign(this.ProductCollection, mCountry, TotalLength, PaS, Settings);
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateEngineeredMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateEngineeredMember");
            }
        }

        /// <summary>
        /// Creates a new Design Member Analysis object of Action Combination
        /// </summary>
        public calsavikCS_EngineeredDesign CreateActionCombinationMember(int TotalLength, calsavikCS_ProductAndSection ProductAndSection, calsavikCS_Settings Settings)
        {
            // The int length becomes decimal both for validation and for the design; for example,
            // 3600 becomes 3600m with no loss.
            try 
            { 
                ValidateTotalLength((decimal)TotalLength);
                return new calsavikCS_EngineeredDesign(this.ProductCollection, mCountry, (decimal)TotalLength, 
                                                        ProductAndSection, Settings);
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateActionCombinationMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateActionCombinationMember");
            }
        }
        public calsavikCS_EngineeredDesign CreateActionCombinationMember(int TotalLength, int NumSections, calsavikCS_Product Product,
                                                            calsavikCS_Section Section, calsavikCS_Settings Settings)
        {
            // The product and section are built before the length is checked, so their
            // construction errors come first. The section count is not validated in this overload.
            try
            {
                calsavikCS_ProductAndSection PaS = new calsavikCS_ProductAndSection(mCountry, mRegion, NumSections, Product, Section);
                ValidateTotalLength((decimal)TotalLength);
                return new calsavikCS_EngineeredDesign(mProductCollection, mCountry, (decimal)TotalLength, PaS, Settings);
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateActionCombinationMember");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateActionCombinationMember");
            }
        }

        public calsavikCS_SimpleDesign CreateSimpleDesign(calsavikCS_Job Job)
        {
            try
            {
                // Takes wind and snow from the job but settings from this instance, so the job's
                // own location is not applied here. The result replaces mSimpleDesign.
                this.mSimpleDesign = new calsavikCS_SimpleDesign(this.mProductCollection, this.mCountry, this.mRegion, this.mSettings, Job.ProjectWindClass, Job.ProjectSnowClass);
                return this.mSimpleDesign;
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateSimpleDesign");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateSimpleDesign");
            }
        }

        public calsavikCS_SimpleDesign CreateSimpleDesign(calsavikCS_WindClass inWind, calsavikCS_SnowLoad inSnow)
        {
            try
            {
                // Uses the current mSettings, country, region and products; the result replaces
                // mSimpleDesign.
                this.mSimpleDesign = new calsavikCS_SimpleDesign(this.mProductCollection, this.mCountry, 
                                                this.mRegion, this.mSettings, inWind, inSnow);
                return this.mSimpleDesign;
            }
            catch (calsavikCS_Exception ex)
            {
                throw ex.AddTrace("CreateSimpleDesign");
            }
            catch (Exception ex)
            {
                throw new calsavikCS_Exception(ex, "CreateSimpleDesign");
            }
        }

        public calsavikCS_hyJOISTHoles CreatehyJOISTHoleDesign()
        {
            // Has no try block or validation, so exceptions from the constructor reach the caller
            // unwrapped.
            return new calsavikCS_hyJOISTHoles(this.mCountry, this.mRegion, 
                                              this.mSettings, this.ProductCollection);
        }


        /// <summary>
        /// Returns two candidate names, with the preferred one first. For NewZealand the file's
        /// base name gets "_nz" added, and the untouched name is the fallback.
        /// </summary>
        public string[] ResolveImageName(string ImageName)
        {
            char w = '\x00FD';
            char bksl = '\\';
            // Backslashes are swapped for a separator character and split on, so the last item is
            // the file name; forward slashes are not treated as separators.
            string[] temp = ImageName.Replace(bksl, w).Split(w);
            // The part before the first dot is the base name. For "img\\roof.png" temp2[0] is
            // "roof", and a name with no dot keeps the whole file name.
            string[] temp2 = temp[temp.Length - 1].Split('.');
            string[] names = new string[2];
            if (mCountry == calsavikEnumCountry.NewZealand)
            {
                // String.Replace changes every match in the full path, not only the file name.
                // "img\\roof.png" becomes "img\\roof_nz.png", and "roof\\roof.png" becomes
                // "roof_nz\\roof_nz.png". An empty base name, such as from ".png" or a trailing
                // backslash, makes Replace throw an ArgumentException.
                names[0] = ImageName.Replace(temp2[0], (temp2[0] + "_nz"));
                names[1] = ImageName;
            }
            else
            {
                // Other countries get the same name in both slots, so callers can try names[0] and
                // then names[1] whatever the country.
                names[0] = ImageName;
                names[1] = ImageName;
            }
            return names;
        }

        public string GetString(string StrName, calsavikEnumUserContext UserContext)
        {
            try
            {
                // Exceptions are passed on as they are, not converted to calsavikCS_Exception as
                // the factory methods do.
                return calsavikCS_GlobalProcedures.GetStringForContext(UserContext, this, StrName);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        [JsonIgnore]
        public int CountryNumber
        {
            get
            {
                // Gives 1 for NewZealand and 0 for every other country value.
                if (mCountry == calsavikEnumCountry.NewZealand) return 1; else return 0; 
            }

        }
        #region Validation Functions
        private void ValidateSpacing(int inSpacing)
        {
            // Accepts 0 to 50000 inclusive; for example, -1 or 50001 throws. The non-short-circuit
            // | makes no difference for these int comparisons.
            if (inSpacing < 0 | inSpacing > 50000)
            {
                throw new calsavikCS_Exception("An invalid Spacing value was entered", "ValidateSpacing");
            }
        }

        private void ValidateTotalLength(decimal inLength)
        {
            // Accepts 50 to 15000 inclusive, which the message treats as millimetres. For example,
            // 49.9 or 15000.1 throws.
            if (inLength < (decimal)50 | inLength > (decimal)15000)
            {
                throw new calsavikCS_Exception("An unlikely length was entered. Lengths are entered in Millimetres.", "ValidateTotalLength");
            }
        }

        private void ValidateNumSections(int inNumSections)
        {
            // Accepts 1 to 5 sections inclusive; 0 or 6 throws.
            if (inNumSections < 1 | inNumSections > 5)
            {
                throw new calsavikCS_Exception("An unlikely length was entered. Lengths are entered in Millimetres.", "ValidateNumSections");
            }
        }

        private void ValidateProductAndSection(calsavikCS_ProductAndSection PaS)
        {
            if (PaS == null)
            {
                throw new calsavikCS_Exception("Product and Section cannot be empty", "ValidateProductAndSection");
            }
        }

        private void ValidateProduct(calsavikCS_Product Prod)
        {
            if (Prod == null)
            {
                throw new calsavikCS_Exception("Product cannot be empty", "ValidateProduct");
            }
        }
        private void ValidateSection(calsavikCS_ProductAndSection Sect)
        {
            if (Sect == null)
            {
                throw new calsavikCS_Exception("Section cannot be empty", "ValidateSection");
            }
        }

        #endregion

    }

}
