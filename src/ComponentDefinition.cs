/*
 * Holds the description of a CAD component template and reads and writes it as an XML file. The
 * description covers a localized name and description, an icon and a detail picture, a main
 * template file with optional sub-template files, and parameters that carry both metric and
 * imperial values. LoadDefinition builds an instance from a file in one of three layouts, chosen
 * by the root element's Version attribute (absent, "1.0" or LatestVersion), and returns null when
 * the file cannot be read as one of them. SaveDefinition writes the layout selected by Version
 * into TemplateDirectory under XmlFile's name, then copies the icon and detail picture next to it,
 * asking the user before replacing an existing file. Components[0] is the main template
 * throughout, and later entries are sub-templates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Melradex.Software.Shared.Tools.Localisation.Properties;

namespace Melradex.Software.Cad.ComponentManager
{
   /// <summary>
   /// A definition made with the parameterless constructor has empty lists and null files, URIs and
   /// folder, so callers either fill it in or obtain it from LoadDefinition before saving.
   /// </summary>
   public class ComponentDefinition
   {
       /// <summary>
       /// Localized name. DisplayName reads and writes one culture's text in it, while
       /// LocalizableDisplayName exposes the whole object. Both constructors create an empty one,
       /// and LoadDefinition replaces it when reading the newest layout.
       /// </summary>
       private LocalizableString _displayName;

       /// <summary>
       /// Localized description, handled the same way as the name: Description works on one
       /// culture, LocalizableDescription on the whole object.
       /// </summary>
       private LocalizableString _description;
       /// <summary>
       /// Layout version of the XML file: "" for the oldest layout, which has no Version attribute,
       /// then "1.0" or LatestVersion. LoadDefinition sets it from the file, and SaveDefinition
       /// resets it before writing.
       /// </summary>
       public string Version { get; set; }
       /// <summary>
       /// Identifier of the main template. It is stored as the GUID of the main TemplateFile
       /// element and matches Components[0].Guid after the file-based constructor or a load.
       /// </summary>
       public string Guid { get; set; }
       #region Members

       public LocalizableString LocalizableDisplayName
       {
           get { return _displayName; }
           set { _displayName = value; }
       }
       /// <summary>
       /// Setting adds the text for LocalizableString.ActiveCulture to the existing localized name
       /// rather than replacing the object, so texts stored for other cultures stay.
       /// </summary>
       public string DisplayName
       {
           get { return _displayName.ToString(); }
           set { _displayName.AddString(value, LocalizableString.ActiveCulture); }
       }
       public LocalizableString LocalizableDescription
       {
           get { return _description; }
           set { _description = value; }
       }
       /// <summary>
       /// Like DisplayName, setting adds text for the active culture and keeps entries for other
       /// cultures.
       /// </summary>
       public string Description
       {
           get { return _description.ToString(); }
           set { _description.AddString(value, LocalizableString.ActiveCulture); }
       }
       /// <summary>
       /// Main template file as set by LoadDefinition. SaveDefinition does not read it; it takes
       /// the main file name from Components[0].TemplateFile instead.
       /// </summary>
       public FileInfo TemplateFile { get; set; }
       /// <summary>
       /// Folder that receives the XML file and the copied pictures on save. LoadDefinition sets it
       /// to the XML file's folder, but both constructors leave it null, so it must be set before
       /// SaveDefinition.
       /// </summary>
       public DirectoryInfo TemplateDirectory { get; set; }
       /// <summary>
       /// Source of the icon. Only its file name goes into the XML, and on load it is rebuilt as a
       /// path in the XML file's folder. It must be set before SaveDefinition.
       /// </summary>
       public Uri IconUri { get; set; }
       public Uri DetailPictureUri { get; set; }
       /// <summary>
       /// Component files with their GUIDs. Index 0 is the main template, and every later entry is
       /// written as a sub-template, so SaveDefinition needs at least one entry.
       /// </summary>
       public List<ComponentDoc> Components { get; private set; }
       /// <summary>
       /// Parameters in file order. The constructor that takes files keeps the caller's list object
       /// itself, so later changes to that list show here.
       /// </summary>
       public List<ComponentParameter> Parameters { get; private set; }
       /// <summary>
       /// Only its Name is used when saving. RemoveDefinition deletes the file at its FullName.
       /// </summary>
       public FileInfo XmlFile { get; set; }



       /// <summary>
       /// Null until Units is set. Neither LoadDefinition nor the parameterless constructor assigns
       /// it.
       /// </summary>
       private BaseUnits _units;
       public BaseUnits Units
       {
           get { return _units; }
           // Stores the units. When both the length and the angle unit exist, it then updates each
           // parameter: SiMode becomes true unless the length unit is imperial, and a value whose
           // unit type matches the length or angle type is switched to that unit. Null values and
           // other unit types are left alone. The value itself must not be null, because Length is
           // read from it unguarded.
           set
           {
               _units = value;
               if(value.Length != null && value.Angle != null)
               {
                   // Works on the list as it is at the moment of setting, so parameters added
                   // afterwards keep their previous mode and units.
                   foreach (ComponentParameter parameter in Parameters)
                   {
                       // Every parameter gets the mode, including those whose value is not a
                       // length or an angle.
                       parameter.SiMode = !value.Length.ImperialUnit;
                       if (parameter.Value != null)
                       {
                           if (parameter.Value.Unit.Type.Equals(_units.Length.Type))
                               parameter.Value.Unit = _units.Length;
                           // This test runs separately from the length test, so a unit type that
                           // equals both types ends up with the angle unit.
                           if (parameter.Value.Unit.Type.Equals(_units.Angle.Type))
                               parameter.Value.Unit = _units.Angle;
                       }
                   }
               }
           }
       }

       /// <summary>
       /// When true, saving in format 1.0 or later writes only the parameters whose Id starts with
       /// "Melradex".
       /// </summary>
       public bool MelradexParameter { get; set; }

       /// <summary>
       /// If the part is a sheetmetal part this is true
       /// </summary>
       public bool IsSheetMetalComponent { get; private set; }
       /// <summary>
       /// The parameter that describes the thickness of the sheetmetal
       /// </summary>
       public ComponentParameter SheetMetalThicknessParameter { get; private set; }

       #endregion



       /// <summary>
       /// Both switch statements use this value as a case label. Changing it changes which Version
       /// string the newest layout reads and writes, and files carrying the previous string would
       /// fall to LoadDefinition's default branch and load as null.
       /// </summary>
       public const string LatestVersion = "1.1";
       /// <summary>
       /// Used by LoadDefinition. It starts Version at LatestVersion and leaves the files, URIs,
       /// TemplateDirectory and Units null.
       /// </summary>
       public ComponentDefinition()
       {
           Components = new List<ComponentDoc>();
           Parameters = new List<ComponentParameter>();
           Version = LatestVersion;
           // Empty Guid: the oldest layout writes a freshly generated GUID in its place, while the
           // newer layouts write the empty string.
           Guid = "";
           _displayName = new LocalizableString();
           _description = new LocalizableString();
       }
       /// <summary>
       /// Builds a new definition from template files. Each file gets a fresh GUID, the first file
       /// is the main template, and its GUID becomes the definition's Guid. components needs at
       /// least one entry, and parameters must not be null because assigning Units iterates it.
       /// </summary>
       public ComponentDefinition(List<FileInfo> components, List<ComponentParameter> parameters)
       {
           Components = new List<ComponentDoc>();
           foreach (FileInfo component in components)
           {
               // System.Guid is written out in full because inside this class the name Guid refers
               // to the string property.
               Components.Add(new ComponentDoc(component, System.Guid.NewGuid().ToString()));
           }
           // Only the file name is used, with its extension swapped, so "part.dat" gives
           // "part.xml". The FileInfo is built from that bare name, and SaveDefinition combines
           // the name with TemplateDirectory.
           XmlFile = new FileInfo(Path.ChangeExtension(components[0].Name, ".xml"));
           Version = LatestVersion;
           Guid = Components[0].Guid;
           // Kept by reference. It must be assigned before Units below, because that setter walks
           // this list.
           Parameters = parameters;
           _displayName = new LocalizableString();
           _description = new LocalizableString();
           // Millimetres and degrees as defaults; the setter applies them to every parameter in
           // the list just assigned.
           Units = new BaseUnits("mm", "°");
       }


       #region XML IO

       /// <summary>
       /// Writes the XML, then copies the two pictures into TemplateDirectory. It needs
       /// TemplateDirectory, XmlFile, IconUri, DetailPictureUri and at least one component. An
       /// existing XML file is overwritten without asking; only the picture copies prompt. Failures
       /// surface as ApplicationException with the original as inner exception, and because the XML
       /// is written first, a picture failure leaves the new XML in place.
       /// </summary>
       public void SaveDefinition()
       {
           var settings = new XmlWriterSettings();
           // Indented output with attributes kept on the element's own line, for example a
           // Parameter element with its Id and Symbol on one line.
           settings.Indent = true;
           settings.NewLineOnAttributes = false;
           // The switch below picks the layout from Version, and this assignment sets it to
           // LatestVersion first.
           Version = LatestVersion;
           try
           {

               // The writer is disposed at the end of the using block, which flushes and closes
               // the file before the pictures are copied.
               using (XmlWriter writer = XmlWriter.Create(Path.Combine(TemplateDirectory.FullName, XmlFile.Name), settings))
               {
                   switch (Version)
                   {
                       // Oldest layout. The root is XML_data with no Version attribute, so
                       // LoadDefinition reads it back as Version "". Name and description are
                       // written as the single strings returned by DisplayName and Description.
                       case "":
                           {
                               writer.WriteStartDocument();
                               writer.WriteStartElement("XML_data");
                               writer.WriteStartElement("GUID");
                               // An empty Guid gets a fresh GUID in the file only. The property
                               // itself stays empty.
                               if (string.IsNullOrEmpty(Guid)) writer.WriteString(System.Guid.NewGuid().ToString());
                               else writer.WriteString(Guid);
                               writer.WriteEndElement();
                               writer.WriteStartElement("TemplateFile");
                               writer.WriteString(Components[0].TemplateFile.Name);
                               writer.WriteEndElement();
                               writer.WriteStartElement("Name");
                               writer.WriteString(DisplayName);
                               writer.WriteEndElement();
                               writer.WriteStartElement("Description");
                               writer.WriteString(Description);
                               writer.WriteEndElement();
                               writer.WriteStartElement("Picture-Or-Avi");
                               // Only the file name is stored. LoadDefinition resolves it against
                               // the XML file's folder, which is where the copy step at the end of
                               // this method places the picture.
                               writer.WriteString(Path.GetFileName(IconUri.LocalPath));
                               writer.WriteEndElement();
                               writer.WriteStartElement("Picture-Detail");
                               writer.WriteString(Path.GetFileName(DetailPictureUri.LocalPath));
                               writer.WriteEndElement();
                               writer.WriteStartElement("Components");
                               // Starts at 1 because Components[0] is already written as
                               // TemplateFile. Sub-components carry no GUID in this layout, and
                               // LoadDefinition gives them the main Guid.
                               for (int i = 1; i < Components.Count; i++)
                               {
                                   writer.WriteStartElement("Component");
                                   writer.WriteStartAttribute("File");
                                   writer.WriteValue(Components[i].TemplateFile.Name);
                                   writer.WriteEndAttribute();
                                   writer.WriteEndElement();
                               }
                               writer.WriteEndElement();
                               writer.WriteStartElement("Parameters");
                               // Every parameter is written in this layout. The MelradexParameter
                               // filter applies only in the later layouts.
                               foreach (ComponentParameter parameter in Parameters)
                               {
                                   writer.WriteStartElement("Parameter");
                                   writer.WriteStartAttribute("Id");
                                   writer.WriteValue(parameter.Id);
                                   writer.WriteEndAttribute();
                                   writer.WriteStartAttribute("Title");
                                   writer.WriteValue(parameter.Title);
                                   writer.WriteEndAttribute();
                                   writer.WriteStartAttribute("Symbol");
                                   writer.WriteValue(parameter.Symbol);
                                   writer.WriteEndAttribute();
                                   // A null value is skipped, so its element is absent from the
                                   // file.
                                   if (parameter.SiValue != null)
                                   {
                                       writer.WriteStartElement("SiValue");
                                       writer.WriteStartAttribute("Value");
                                       // NaN is written as an empty attribute. On load the empty
                                       // text fails to parse and becomes NaN again. Numbers go
                                       // through XmlWriter.WriteValue, which writes
                                       // invariant-culture text, so 2.5 becomes "2.5", matching
                                       // the en-US parse on load.
                                       if (double.IsNaN(parameter.SiValue.Number))
                                           writer.WriteValue("");
                                       else
                                           writer.WriteValue(parameter.SiValue.Number);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Unit");
                                       // This text is what LoadDefinition passes to new
                                       // PhysicalUnit when reading the value back.
                                       writer.WriteValue(parameter.SiValue.Unit.ToString());
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Min");
                                       if (double.IsNaN(parameter.SiValue.MinValue))
                                           writer.WriteValue("");
                                       else
                                           writer.WriteValue(parameter.SiValue.MinValue);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Max");
                                       if (double.IsNaN(parameter.SiValue.MaxValue))
                                           writer.WriteValue("");
                                       else
                                           writer.WriteValue(parameter.SiValue.MaxValue);
                                       writer.WriteEndAttribute();
                                       writer.WriteEndElement();
                                   }
                                   if (parameter.ImperialValue != null)
                                   {
                                       writer.WriteStartElement("ImperialValue");
                                       writer.WriteStartAttribute("Value");
                                       if (double.IsNaN(parameter.ImperialValue.Number))
                                           writer.WriteValue("");
                                       else
                                           writer.WriteValue(parameter.ImperialValue.Number);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Unit");
                                       writer.WriteValue(parameter.ImperialValue.Unit.ToString());
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Min");
                                       if (double.IsNaN(parameter.ImperialValue.MinValue))
                                           writer.WriteValue("");
                                       else
                                           writer.WriteValue(parameter.ImperialValue.MinValue);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Max");
                                       if (double.IsNaN(parameter.ImperialValue.MaxValue))
                                           writer.WriteValue("");
                                       else
                                           writer.WriteValue(parameter.ImperialValue.MaxValue);
                                       writer.WriteEndAttribute();
                                       writer.WriteEndElement();
                                   }
                                   writer.WriteEndElement();
                               }
                               writer.WriteEndElement();
                               writer.WriteEndElement();
                               writer.WriteEndDocument();
                           }
                           break;
                       // Layout 1.0: root ComponentTemplate with a Version attribute, GUIDs stored
                       // as attributes on each TemplateFile element, and Title kept as an
                       // attribute of each parameter.
                       case "1.0":
                           {
                               writer.WriteStartDocument();
                               // The loader finds later nodes by XPath starting at
                               // ComponentTemplate, so this root name must stay as it is.
                               writer.WriteStartElement("ComponentTemplate");
                               writer.WriteStartAttribute("Version");
                               writer.WriteValue(Version);
                               writer.WriteEndAttribute();
                               writer.WriteStartElement("Name");
                               writer.WriteString(DisplayName);
                               writer.WriteEndElement();
                               writer.WriteStartElement("Description");
                               writer.WriteString(Description);
                               writer.WriteEndElement();
                               writer.WriteStartElement("Icon");
                               writer.WriteString(Path.GetFileName(IconUri.LocalPath));
                               writer.WriteEndElement();
                               writer.WriteStartElement("DetailPicture");
                               writer.WriteString(Path.GetFileName(DetailPictureUri.LocalPath));
                               writer.WriteEndElement();

                               // The main template's GUID comes from the definition's Guid, not
                               // from Components[0].Guid.
                               writer.WriteStartElement("TemplateFile");
                               writer.WriteStartAttribute("GUID");
                               writer.WriteValue(Guid);
                               writer.WriteEndAttribute();
                               writer.WriteString(Components[0].TemplateFile.Name);
                               writer.WriteEndElement();

                               // Written even when there are no sub-templates, because
                               // LoadDefinition reads this node's ChildNodes without a null check.
                               writer.WriteStartElement("SubTemplateFiles");
                               for (int i = 1; i < Components.Count; i++)
                               {
                                   writer.WriteStartElement("TemplateFile");
                                   writer.WriteStartAttribute("GUID");
                                   writer.WriteValue(Components[i].Guid);
                                   writer.WriteEndAttribute();
                                   writer.WriteString(Components[i].TemplateFile.Name);
                                   writer.WriteEndElement();
                               }
                               writer.WriteEndElement();

                               // Also written when the list is empty, for the same reason as
                               // SubTemplateFiles.
                               writer.WriteStartElement("Parameters");
                               foreach (ComponentParameter parameter in Parameters)
                               {
                                   // With MelradexParameter set, every parameter whose Id does not
                                   // start with "Melradex" is left out of the file. The prefix
                                   // check is case sensitive and culture sensitive.
                                   if (!MelradexParameter || parameter.Id.StartsWith("Melradex"))
                                   {
                                       writer.WriteStartElement("Parameter");
                                       writer.WriteStartAttribute("Id");
                                       writer.WriteValue(parameter.Id);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Title");
                                       writer.WriteValue(parameter.Title);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Symbol");
                                       writer.WriteValue(parameter.Symbol);
                                       writer.WriteEndAttribute();
                                       if (parameter.SiValue != null)
                                       {
                                           writer.WriteStartElement("SiValue");
                                           writer.WriteStartAttribute("Value");
                                           if (double.IsNaN(parameter.SiValue.Number))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.SiValue.Number);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Unit");
                                           writer.WriteValue(parameter.SiValue.Unit.ToString());
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Min");
                                           if (double.IsNaN(parameter.SiValue.MinValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.SiValue.MinValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Max");
                                           if (double.IsNaN(parameter.SiValue.MaxValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.SiValue.MaxValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteEndElement();
                                       }
                                       if (parameter.ImperialValue != null)
                                       {
                                           writer.WriteStartElement("ImperialValue");
                                           writer.WriteStartAttribute("Value");
                                           if (double.IsNaN(parameter.ImperialValue.Number))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.ImperialValue.Number);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Unit");
                                           writer.WriteValue(parameter.ImperialValue.Unit.ToString());
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Min");
                                           if (double.IsNaN(parameter.ImperialValue.MinValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.ImperialValue.MinValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Max");
                                           if (double.IsNaN(parameter.ImperialValue.MaxValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.ImperialValue.MaxValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteEndElement();
                                       }
                                       writer.WriteEndElement();
                                   }
                               }
                               writer.WriteEndElement();
                               writer.WriteEndElement();
                               writer.WriteEndDocument();
                           }
                           break;
                       // Current layout. It follows layout 1.0, but Title and Description are
                       // localized elements written by LocalizableString, each parameter's Title
                       // moves from an attribute to a child element, and an optional sheet-metal
                       // element follows the parameters.
                       case LatestVersion:
                           {
                               writer.WriteStartDocument();
                               writer.WriteStartElement("ComponentTemplate");
                               writer.WriteStartAttribute("Version");
                               writer.WriteValue(Version);
                               writer.WriteEndAttribute();
                               // The element is named Title here, while the older layouts use
                               // Name. LoadDefinition reads ComponentTemplate/Title for this
                               // version.
                               _displayName.WriteStringToXml(writer, "Title");
                               _description.WriteStringToXml(writer, "Description");
                               writer.WriteStartElement("Icon");
                               writer.WriteString(Path.GetFileName(IconUri.LocalPath));
                               writer.WriteEndElement();
                               writer.WriteStartElement("DetailPicture");
                               writer.WriteString(Path.GetFileName(DetailPictureUri.LocalPath));
                               writer.WriteEndElement();

                               writer.WriteStartElement("TemplateFile");
                               writer.WriteStartAttribute("GUID");
                               writer.WriteValue(Guid);
                               writer.WriteEndAttribute();
                               writer.WriteString(Components[0].TemplateFile.Name);
                               writer.WriteEndElement();

                               writer.WriteStartElement("SubTemplateFiles");
                               for (int i = 1; i < Components.Count; i++)
                               {
                                   writer.WriteStartElement("TemplateFile");
                                   writer.WriteStartAttribute("GUID");
                                   writer.WriteValue(Components[i].Guid);
                                   writer.WriteEndAttribute();
                                   writer.WriteString(Components[i].TemplateFile.Name);
                                   writer.WriteEndElement();
                               }
                               writer.WriteEndElement();

                               writer.WriteStartElement("Parameters");
                               foreach (ComponentParameter parameter in Parameters)
                               {
                                   if (!MelradexParameter || parameter.Id.StartsWith("Melradex"))
                                   {
                                       writer.WriteStartElement("Parameter");
                                       writer.WriteStartAttribute("Id");
                                       writer.WriteValue(parameter.Id);
                                       writer.WriteEndAttribute();
                                       writer.WriteStartAttribute("Symbol");
                                       writer.WriteValue(parameter.Symbol);
                                       writer.WriteEndAttribute();
                                       // Written before the value elements. The loader matches
                                       // children by name, so their order does not matter when
                                       // reading.
                                       parameter.LocalizableTitle.WriteStringToXml(writer, "Title");
                                       // LoadDefinition requires both SiValue and ImperialValue
                                       // for every parameter in this layout. A parameter that is
                                       // missing either one makes the whole load return null.
                                       if (parameter.SiValue != null)
                                       {
                                           writer.WriteStartElement("SiValue");
                                           writer.WriteStartAttribute("Value");
                                           if (double.IsNaN(parameter.SiValue.Number))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.SiValue.Number);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Unit");
                                           writer.WriteValue(parameter.SiValue.Unit.ToString());
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Min");
                                           if (double.IsNaN(parameter.SiValue.MinValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.SiValue.MinValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Max");
                                           if (double.IsNaN(parameter.SiValue.MaxValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.SiValue.MaxValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteEndElement();
                                       }
                                       if (parameter.ImperialValue != null)
                                       {
                                           writer.WriteStartElement("ImperialValue");
                                           writer.WriteStartAttribute("Value");
                                           if (double.IsNaN(parameter.ImperialValue.Number))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.ImperialValue.Number);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Unit");
                                           writer.WriteValue(parameter.ImperialValue.Unit.ToString());
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Min");
                                           if (double.IsNaN(parameter.ImperialValue.MinValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.ImperialValue.MinValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteStartAttribute("Max");
                                           if (double.IsNaN(parameter.ImperialValue.MaxValue))
                                               writer.WriteValue("");
                                           else
                                               writer.WriteValue(parameter.ImperialValue.MaxValue);
                                           writer.WriteEndAttribute();
                                           writer.WriteEndElement();
                                       }
                                       writer.WriteEndElement();
                                   }
                               }
                               // Parameters is closed before the extension, so the sheet-metal
                               // element becomes a direct child of the root, which is where the
                               // loader's XPath looks.
                               writer.WriteEndElement();

                               // extensions
                               if (IsSheetMetalComponent && SheetMetalThicknessParameter != null)
                               {
                                   // Written only when the definition is marked sheet metal and
                                   // has a thickness parameter. Both properties are set only by
                                   // LoadDefinition, so a definition built from files never writes
                                   // this element. The parameter is referenced by its Id, which
                                   // the loader matches back to a parameter.
                                   writer.WriteStartElement("MelradexSheetMetal");
                                   writer.WriteStartAttribute("ThicknessParameter");
                                   writer.WriteValue(SheetMetalThicknessParameter.Id);
                                   writer.WriteEndAttribute();
                                   writer.WriteEndElement();
                               }


                               // end
                               writer.WriteEndElement();

                               writer.WriteEndDocument();
                           }
                           break;
                   }
               }
           }
           catch (Exception e)
           {
               // Wraps any writing failure, including a null TemplateDirectory, IconUri or
               // DetailPictureUri or an empty Components list. The inner message is formatted into
               // Message_110 and the inner exception is kept.
               throw new ApplicationException(String.Format(Resources.Message_110, e.Message), e);
           }

           // Save Icon and detail picture
           try
           {
               // Target is the icon's file name inside TemplateDirectory.
               string newFile = Path.Combine(TemplateDirectory.FullName, Path.GetFileName(IconUri.LocalPath));
               // Skips the copy when the source path string equals the target path string.
               if (!IconUri.LocalPath.Equals(newFile))
               {
                   if (File.Exists(newFile))
                   {
                       // An existing file at the target is replaced only when the user answers
                       // Yes; the dialog defaults to No (Button2). Answering No keeps the old
                       // file, and the XML still names it.
                       if (
                           MessageBox.Show(String.Format(Resources.Message_114, newFile),
                                           Resources.Message_ComponentManager, MessageBoxButtons.YesNo,
                                           MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
                           DialogResult.Yes)
                           File.Copy(IconUri.LocalPath, newFile, true);
                   }
                   else
                       File.Copy(IconUri.LocalPath, newFile, true);
               }
           }
           catch (Exception e)
           {
               // Copy or dialog failures are wrapped with Message_111. The XML written above is
               // not removed.
               throw new ApplicationException(String.Format(Resources.Message_111, e.Message), e);
           }
           try
           {
               // Same steps for the detail picture. They run only after the icon step has
               // completed, because an icon failure throws out of the method.
               string newFile = Path.Combine(TemplateDirectory.FullName, Path.GetFileName(DetailPictureUri.LocalPath));
               if (!DetailPictureUri.LocalPath.Equals(newFile))
               {
                   if (File.Exists(newFile))
                   {
                       if (
                           MessageBox.Show(String.Format(Resources.Message_114, newFile),
                                           Resources.Message_ComponentManager, MessageBoxButtons.YesNo,
                                           MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
                           DialogResult.Yes)
                           File.Copy(DetailPictureUri.LocalPath, newFile, true);
                   }
                   else
                       File.Copy(DetailPictureUri.LocalPath, newFile, true);
               }
           }
           catch (Exception e)
           {
               throw new ApplicationException(String.Format(Resources.Message_111, e.Message), e);
           }
       }
       /// <summary>
       /// Deletes only the XML file; template files and pictures stay on disk. File.Delete does
       /// nothing when the file is absent but throws when its folder is missing.
       /// </summary>
       public void RemoveDefinition()
       {
           File.Delete(XmlFile.FullName);
       }

       /// <summary>
       /// Reads a definition from an XML file path, picking the layout from the root element's
       /// Version attribute. It returns null when the extension is not ".xml", the version is
       /// unknown, a newest-layout parameter lacks a value element, or any exception occurs inside
       /// the try, such as a missing element or attribute. Units is left unset.
       /// </summary>
       public static ComponentDefinition LoadDefinition(string xmlfile)
       {
           ComponentDefinition definition = new ComponentDefinition();
           definition.XmlFile = new FileInfo(xmlfile);
           // Relative names in the file are resolved against this folder, which is also the folder
           // SaveDefinition writes into.
           definition.TemplateDirectory = definition.XmlFile.Directory;
           try
           {
               // Case-sensitive comparison, so "part.XML" is rejected with null rather than an
               // exception.
               if (definition.XmlFile.Extension.Equals(".xml"))
               {
                   XmlDocument document = new XmlDocument();
                   document.Load(definition.XmlFile.FullName);
                   // The constructor preset LatestVersion, so it is cleared here. A file without a
                   // Version attribute is then read as the oldest layout.
                   definition.Version = "";
                   // The attribute text is used as it stands, so "1.10" or " 1.1" fall to the
                   // default branch and return null.
                   if (document.DocumentElement.Attributes.GetNamedItem("Version") != null)
                       definition.Version = document.DocumentElement.Attributes.GetNamedItem("Version").InnerText;
                   XmlNodeList list;
                   switch (definition.Version)
                   {
                       // Oldest layout. GetElementsByTagName searches the whole document, so the
                       // first element with each name is taken wherever it sits. When one is
                       // missing, [0] yields null and the resulting exception turns the load into
                       // null.
                       case "":
                           definition.TemplateFile = new FileInfo(Path.Combine(definition.TemplateDirectory.FullName,
                                                                               document.GetElementsByTagName("TemplateFile")[0].InnerText));
                           definition.IconUri = new Uri(Path.Combine(definition.XmlFile.DirectoryName,
                                                                     document.GetElementsByTagName("Picture-Or-Avi")[0].
                                                                         InnerText));
                           definition.DetailPictureUri = new Uri(Path.Combine(definition.XmlFile.DirectoryName,
                                                                              document.GetElementsByTagName(
                                                                                  "Picture-Detail")[0].InnerText));
                           definition.Guid = document.GetElementsByTagName("GUID")[0].InnerText;
                           // The Description and DisplayName setters add text for the active
                           // culture to the empty LocalizableString objects created by the
                           // constructor.
                           definition.Description = document.GetElementsByTagName("Description")[0].InnerText;
                           list = document.GetElementsByTagName("Components")[0].ChildNodes;
                           definition.Components = new List<ComponentDoc>();
                           // The main template always becomes Components[0] and carries the
                           // definition's Guid.
                           definition.Components.Add(new ComponentDoc(definition.TemplateFile, definition.Guid));
                           definition.DisplayName = document.GetElementsByTagName("Name")[0].InnerText;
                           // Each child of Components is taken as a sub-template with a File
                           // attribute. Every sub-template receives the main Guid, because this
                           // layout stores none of its own.
                           foreach (XmlNode n in list)
                           {
                               definition.Components.Add(
                                   new ComponentDoc(
                                       new FileInfo(Path.Combine(definition.TemplateDirectory.FullName,
                                                                 n.Attributes.GetNamedItem("File").InnerText)), definition.Guid)
                                   );
                           }

                           break;
                       // Layout 1.0. The XPath paths start at the document, so the root must be
                       // named ComponentTemplate. Any missing node gives null from
                       // SelectSingleNode, and the load returns null.
                       case "1.0":
                           {
                               definition.DisplayName =
                                   document.SelectSingleNode("ComponentTemplate/Name").InnerText;
                               definition.Description =
                                   document.SelectSingleNode("ComponentTemplate/Description").InnerText;
                               definition.IconUri = new Uri(Path.Combine(definition.XmlFile.DirectoryName,
                                                                         document.SelectSingleNode(
                                                                             "ComponentTemplate/Icon").InnerText));
                               definition.DetailPictureUri = new Uri(Path.Combine(definition.XmlFile.DirectoryName,
                                                                                  document.SelectSingleNode(
                                                                                      "ComponentTemplate/DetailPicture")
                                                                                      .InnerText));
                               definition.TemplateFile = new FileInfo(Path.Combine(definition.TemplateDirectory.FullName,
                                                                                   document.SelectSingleNode(
                                                                                       "ComponentTemplate/TemplateFile")
                                                                                       .InnerText));
                               // @GUID selects the attribute node, and its InnerText is the value.
                               definition.Guid =
                                   document.SelectSingleNode("ComponentTemplate/TemplateFile/@GUID").
                                       InnerText;
                               definition.Components = new List<ComponentDoc>();
                               definition.Components.Add(new ComponentDoc(definition.TemplateFile, definition.Guid));
                               // SubTemplateFiles must exist even when empty. Each child's text is
                               // a file name, and its GUID attribute is that component's own
                               // identifier.
                               list = document.SelectSingleNode("ComponentTemplate/SubTemplateFiles").ChildNodes;
                               foreach (XmlNode n in list)
                               {
                                   definition.Components.Add(
                                       new ComponentDoc(
                                           new FileInfo(Path.Combine(definition.TemplateDirectory.FullName, n.InnerText)),
                                           n.Attributes.GetNamedItem("GUID").InnerText)
                                       );
                               }
                           }
                           break;
                       // Newest layout. It matches layout 1.0 except that Title and Description
                       // are built by LocalizableString from their elements, replacing the empty
                       // objects from the constructor.
                       case LatestVersion:
                           {
                               definition._displayName =
                                   LocalizableString.CreateLocalizableString(
                                       document.SelectSingleNode("ComponentTemplate/Title"));
                               definition._description =
                                   LocalizableString.CreateLocalizableString(
                                       document.SelectSingleNode("ComponentTemplate/Description"));
                               definition.IconUri = new Uri(Path.Combine(definition.XmlFile.DirectoryName,
                                                                         document.SelectSingleNode(
                                                                             "ComponentTemplate/Icon").InnerText));
                               definition.DetailPictureUri = new Uri(Path.Combine(definition.XmlFile.DirectoryName,
                                                                                  document.SelectSingleNode(
                                                                                      "ComponentTemplate/DetailPicture")
                                                                                      .InnerText));
                               definition.TemplateFile = new FileInfo(Path.Combine(definition.TemplateDirectory.FullName,
                                                                                   document.SelectSingleNode(
                                                                                       "ComponentTemplate/TemplateFile")
                                                                                       .InnerText));
                               definition.Guid =
                                   document.SelectSingleNode("ComponentTemplate/TemplateFile/@GUID").InnerText;
                               definition.Components = new List<ComponentDoc>();
                               definition.Components.Add(new ComponentDoc(definition.TemplateFile, definition.Guid));
                               list = document.SelectSingleNode("ComponentTemplate/SubTemplateFiles").ChildNodes;
                               foreach (XmlNode n in list)
                               {
                                   definition.Components.Add(
                                       new ComponentDoc(
                                           new FileInfo(Path.Combine(definition.TemplateDirectory.FullName,
                                                                     n.InnerText)),
                                           n.Attributes.GetNamedItem("GUID").InnerText)
                                       );
                               }
                           }
                           break;
                       default:
                           // An unknown Version returns null before any parameter is read.
                           return null;
                   }
                   // Parameters are read in a second pass keyed on the version. The switch above
                   // already returned null for every other version, so one of these three branches
                   // always runs.
                   if (definition.Version.Equals(""))
                   {
                       #region Read Parameters 0.0
                       // Again the first Parameters element found anywhere in the document.
                       list = document.GetElementsByTagName("Parameters")[0].ChildNodes;

                       definition.Parameters = new List<ComponentParameter>();
                       foreach (XmlNode n in list)
                       {
                           PhysicalValue siValue = null;
                           PhysicalValue imperialValue = null;

                           // Every child of a Parameter must carry Value, Min and Max attributes,
                           // or GetNamedItem returns null and the load fails. Children with other
                           // names are parsed and then ignored, and a repeated SiValue or
                           // ImperialValue replaces the earlier one.
                           foreach (XmlNode child in n.ChildNodes)
                           {
                               double value;
                               // en-US with NumberStyles.Float accepts a point as decimal
                               // separator, a sign, an exponent and surrounding spaces, but no
                               // thousands separators. So "2.5e3" gives 2500, while "1,000" or the
                               // empty string written for NaN fail and become NaN.
                               if (!Double.TryParse(child.Attributes.GetNamedItem("Value").InnerText,
                                                    NumberStyles.Float,
                                                    CultureInfo.CreateSpecificCulture("en-US"), out value))
                                   value = Double.NaN;
                               double min;
                               if (!Double.TryParse(child.Attributes.GetNamedItem("Min").InnerText, NumberStyles.Float,
                                                    CultureInfo.CreateSpecificCulture("en-US"), out min))
                                   min = Double.NaN;
                               double max;
                               if (!Double.TryParse(child.Attributes.GetNamedItem("Max").InnerText, NumberStyles.Float,
                                                    CultureInfo.CreateSpecificCulture("en-US"), out max))
                                   max = Double.NaN;
                               if (child.Name.Equals("SiValue"))
                               {
                                   siValue = new PhysicalValue(value,
                                                               new PhysicalUnit(
                                                                   child.Attributes.GetNamedItem("Unit").InnerText),
                                                               min, max);
                               }
                               else if (child.Name.Equals("ImperialValue"))
                               {
                                   imperialValue = new PhysicalValue(value,
                                                                     new PhysicalUnit(
                                                                         child.Attributes.GetNamedItem("Unit").InnerText),
                                                                     min, max);
                               }
                           }
                           // Id is read through Value and the other attributes through InnerText;
                           // for an attribute both give its text. A missing Id, Title or Symbol
                           // attribute makes the load return null, and a parameter with no value
                           // children gets null for both values.
                           definition.Parameters.Add(new ComponentParameter(n.Attributes.GetNamedItem("Id").Value,
                                                                            n.Attributes.GetNamedItem("Title").InnerText,
                                                                            n.Attributes.GetNamedItem("Symbol").InnerText,
                                                                            siValue, imperialValue));
                       }
                       #endregion
                   }
                   else if (definition.Version.Equals("1.0"))
                   {
                       // Same parsing as the oldest layout, but the Parameters node is found by
                       // XPath under the ComponentTemplate root.
                       list = document.SelectSingleNode("ComponentTemplate/Parameters").ChildNodes;

                       #region Read Parameters 1.0
                       definition.Parameters = new List<ComponentParameter>();
                       foreach (XmlNode n in list)
                       {
                           PhysicalValue siValue = null;
                           PhysicalValue imperialValue = null;

                           foreach (XmlNode child in n.ChildNodes)
                           {
                               double value;
                               if (!Double.TryParse(child.Attributes.GetNamedItem("Value").InnerText,
                                                    NumberStyles.Float,
                                                    CultureInfo.CreateSpecificCulture("en-US"), out value))
                                   value = Double.NaN;
                               double min;
                               if (!Double.TryParse(child.Attributes.GetNamedItem("Min").InnerText, NumberStyles.Float,
                                                    CultureInfo.CreateSpecificCulture("en-US"), out min))
                                   min = Double.NaN;
                               double max;
                               if (!Double.TryParse(child.Attributes.GetNamedItem("Max").InnerText, NumberStyles.Float,
                                                    CultureInfo.CreateSpecificCulture("en-US"), out max))
                                   max = Double.NaN;
                               if (child.Name.Equals("SiValue"))
                               {
                                   siValue = new PhysicalValue(value,
                                                               new PhysicalUnit(
                                                                   child.Attributes.GetNamedItem("Unit").InnerText),
                                                               min, max);
                               }
                               else if (child.Name.Equals("ImperialValue"))
                               {
                                   imperialValue = new PhysicalValue(value,
                                                                     new PhysicalUnit(
                                                                         child.Attributes.GetNamedItem("Unit").InnerText),
                                                                     min, max);
                               }
                           }
                           definition.Parameters.Add(new ComponentParameter(n.Attributes.GetNamedItem("Id").Value,
                                                                            n.Attributes.GetNamedItem("Title").InnerText,
                                                                            n.Attributes.GetNamedItem("Symbol").InnerText,
                                                                            siValue, imperialValue));
                       }
                       #endregion
                   }
                   else if (definition.Version.Equals(LatestVersion))
                   {
                       list = document.SelectSingleNode("ComponentTemplate/Parameters").ChildNodes;

                       #region Read Parameters 1.1
                       definition.Parameters = new List<ComponentParameter>();

                       foreach (XmlNode n in list)
                       {
                           PhysicalValue siValue = null;
                           PhysicalValue imperialValue = null;
                           // Title used when a parameter has no Title child.
                           LocalizableString title = new LocalizableString("");
                           foreach (XmlNode child in n.ChildNodes)
                           {
                               // Reset for each child, so numbers never carry over from an earlier
                               // child.
                               double value = Double.NaN;
                               double min = Double.NaN;
                               double max = Double.NaN;
                               if (child.Name.Equals("Title"))
                               {
                                   // A repeated Title element replaces the earlier one.
                                   title = LocalizableString.CreateLocalizableString(child);
                               }
                               // Only the two value children must carry Value, Min and Max here; a
                               // Title child is not parsed as numbers, unlike the older layouts
                               // where every child is.
                               if (child.Name.Equals("SiValue") || child.Name.Equals("ImperialValue"))
                               {
                                   if (!Double.TryParse(child.Attributes.GetNamedItem("Value").InnerText,
                                                        NumberStyles.Float,
                                                        CultureInfo.CreateSpecificCulture("en-US"), out value))
                                       value = Double.NaN;
                                   if (!Double.TryParse(child.Attributes.GetNamedItem("Min").InnerText, NumberStyles.Float,
                                                        CultureInfo.CreateSpecificCulture("en-US"), out min))
                                       min = Double.NaN;
                                   if (!Double.TryParse(child.Attributes.GetNamedItem("Max").InnerText, NumberStyles.Float,
                                                        CultureInfo.CreateSpecificCulture("en-US"), out max))
                                       max = Double.NaN;

                                   if (child.Name.Equals("SiValue"))
                                   {
                                       siValue = new PhysicalValue(value,
                                                                   new PhysicalUnit(
                                                                       child.Attributes.GetNamedItem("Unit").
                                                                           InnerText),
                                                                   min, max);
                                   }
                                   else if (child.Name.Equals("ImperialValue"))
                                   {
                                       imperialValue = new PhysicalValue(value,
                                                                         new PhysicalUnit(
                                                                             child.Attributes.GetNamedItem("Unit").
                                                                                 InnerText),
                                                                         min, max);
                                   }
                               }
                           }
                           // Unlike the older layouts, a parameter needs both a metric and an
                           // imperial value. When either is missing, the whole definition is
                           // rejected with null, not just this parameter.
                           if (siValue == null || imperialValue == null)
                               return null;
                           definition.Parameters.Add(
                               new ComponentParameter(n.Attributes.GetNamedItem("Id").Value,
                                                      title,
                                                      n.Attributes.GetNamedItem("Symbol").InnerText,
                                                      siValue,
                                                      imperialValue));
                       }

                       // Reset explicitly. The private setters mean only this method can mark a
                       // definition as sheet metal.
                       definition.IsSheetMetalComponent = false;
                       definition.SheetMetalThicknessParameter = null;
                       // The extension element is optional. Its ThicknessParameter text is
                       // compared with each parameter Id case-sensitively and the first match
                       // wins; when nothing matches, the definition stays a plain part rather than
                       // failing.
                       if (document.SelectSingleNode("ComponentTemplate/MelradexSheetMetal/@ThicknessParameter") != null)
                       {
                           string thicknessId =
                               document.SelectSingleNode("ComponentTemplate/MelradexSheetMetal/@ThicknessParameter").InnerText;
                           foreach (ComponentParameter parameter in definition.Parameters)
                           {
                               if (parameter.Id.Equals(thicknessId))
                               {
                                   definition.IsSheetMetalComponent = true;
                                   definition.SheetMetalThicknessParameter = parameter;
                                   break;
                               }
                           }
                       }

                       #endregion
                   }
               }
               else
                   return null;
               // Reached for every supported version once all parameters have been read.
               return definition;
           }
           catch (Exception)
           {
               // Any exception, such as a missing node, a malformed document or an unreadable
               // file, becomes a null result, and the cause is not passed on.
               return null;
           }
       }
       #endregion
   }
}
