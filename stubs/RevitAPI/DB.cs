// Stand-in for the CAD host's database API (Autodesk.Revit.DB), written from the add-in's calls.
// Documents come from the stand-in's own project file (see SampleProject.xml).
namespace Autodesk.Revit.DB
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Autodesk.Revit.UI;

    public enum ViewType
    {
        Undefined, FloorPlan, EngineeringPlan, AreaPlan, CeilingPlan, Elevation, Section, Detail, ThreeD,
        Schedule, DraftingView, DrawingSheet, Legend, Report, ProjectBrowser, SystemBrowser, CostReport,
        LoadsReport, PressureLossReport, PanelSchedule, ColumnSchedule, Walkthrough, Rendering, Internal,
    }

    public enum PrintRange
    {
        Current, Visible, Select,
    }

    public class ElementId
    {
        private readonly int m_value;

        public ElementId(int value)
        {
            m_value = value;
        }

        public int IntegerValue
        {
            get { return m_value; }
        }
    }

    /// <summary>
    /// Empty here, unlike the host's ElementSet, which holds elements and offers Insert, Contains
    /// and Size.
    /// </summary>
    public class ElementSet
    {
    }

    public class Element
    {
        internal Element(XmlElement data)
        {
            Id = new ElementId(int.Parse(data.GetAttribute("id")));
            UniqueId = data.GetAttribute("uniqueId");
            Name = data.GetAttribute("name");
        }

        public ElementId Id { get; private set; }
        public string UniqueId { get; private set; }
        public string Name { get; private set; }
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo(XmlElement data) : base(data)
        {
        }
    }

    public class View : Element
    {
        internal View(XmlElement data) : base(data)
        {
            // Sheets carry no type.
            ViewType = data.HasAttribute("type") ? (ViewType)Enum.Parse(typeof(ViewType), data.GetAttribute("type")) : ViewType.DrawingSheet;
        }

        public ViewType ViewType { get; private set; }

        /// <summary>
        /// Browser and internal views have nothing to print.
        /// </summary>
        internal bool CanBePrinted
        {
            get
            {
                return ViewType != ViewType.Undefined && ViewType != ViewType.Internal &&
                       ViewType != ViewType.ProjectBrowser && ViewType != ViewType.SystemBrowser;
            }
        }

        /// <summary>
        /// Prints one page naming the view to the default printer. On failure the host shows its
        /// cannot-print task dialog, then throws.
        /// </summary>
        public void Print(bool inSession)
        {
            // inSession is ignored here, and the page carries only the view's type and name, where
            // the host prints the view itself.
            try
            {
                if (!CanBePrinted)
                    throw new InvalidOperationException("The view " + Name + " cannot be printed.");

                using (PrintDocument page = new PrintDocument())
                using (Font font = new Font(FontFamily.GenericSansSerif, 24))
                {
                    page.DocumentName = Name;
                    page.PrintPage += delegate(object sender, PrintPageEventArgs e)
                    {
                        e.Graphics.DrawString(ViewType + ": " + Name, font, Brushes.Black, e.MarginBounds.Location);
                    };
                    page.Print();
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show(TaskDialog.CannotPrintId, "Print", e.Message);
                throw;
            }
        }
    }

    public class ViewSheet : View
    {
        internal ViewSheet(XmlElement data) : base(data)
        {
            SheetNumber = data.GetAttribute("number");
        }

        public string SheetNumber { get; private set; }
    }

    public class ViewSheetSet : Element
    {
        internal ViewSheetSet(XmlElement data) : base(data)
        {
            Views = new List<View>();
        }

        /// <summary>
        /// A List here; the host exposes a set's views as a ViewSet.
        /// </summary>
        public List<View> Views { get; private set; }
    }

    public class ViewSheetSetting
    {
        internal ViewSheetSetting(List<View> availableViews)
        {
            AvailableViews = availableViews;
        }

        /// <summary>
        /// A List here, where the host returns a ViewSet.
        /// </summary>
        public List<View> AvailableViews { get; private set; }
    }

    public class PrintManager
    {
        private readonly Document m_document;

        internal PrintManager(Document document)
        {
            m_document = document;
        }

        public PrintRange PrintRange { get; set; }

        /// <summary>
        /// The printable views and sheets; usable with the Select range only.
        /// </summary>
        public ViewSheetSetting ViewSheetSetting
        {
            get
            {
                if (PrintRange != PrintRange.Select)
                    throw new InvalidOperationException("The view/sheet setting needs the Select print range.");

                return new ViewSheetSetting(m_document.Elements.OfType<View>().Where(view => view.CanBePrinted).ToList());
            }
        }
    }

    /// <summary>
    /// A project read from the stand-in's project file: Views, Sheets and ViewSheetSets whose
    /// Members name views by unique id.
    /// </summary>
    public class Document
    {
        internal readonly List<Element> Elements = new List<Element>();
        internal Transaction OpenTransaction;

        internal Document(string pathName)
        {
            PathName = Path.GetFullPath(pathName);
            XmlDocument file = new XmlDocument();
            file.Load(PathName);
            XmlElement root = file.DocumentElement;
            IsFamilyDocument = root.GetAttribute("family") == "true";
            PrintManager = new PrintManager(this);

            foreach (XmlElement data in root.ChildNodes.OfType<XmlElement>())
            {
                switch (data.Name)
                {
                    case "ProjectInformation": Elements.Add(ProjectInformation = new ProjectInfo(data)); break;
                    case "View": Elements.Add(new View(data)); break;
                    case "Sheet": Elements.Add(new ViewSheet(data)); break;
                    case "ViewSheetSet":
                        ViewSheetSet set = new ViewSheetSet(data);
                        foreach (XmlElement member in data.ChildNodes.OfType<XmlElement>())
                            set.Views.Add((View)GetElement(member.GetAttribute("uniqueId")));
                        Elements.Add(set);
                        break;
                }
            }
        }

        public string PathName { get; private set; }
        public bool IsFamilyDocument { get; private set; }
        public ProjectInfo ProjectInformation { get; private set; }
        public PrintManager PrintManager { get; private set; }

        public Element GetElement(string uniqueId)
        {
            return Elements.FirstOrDefault(element => element.UniqueId == uniqueId);
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> m_elements;

        public FilteredElementCollector(Document document)
        {
            m_elements = document.Elements;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_elements = m_elements.Where(type.IsInstanceOfType);
            return this;
        }

        /// <summary>
        /// Enumerating an unfiltered collector lists every element here; the host throws unless a
        /// filter was applied first.
        /// </summary>
        public IEnumerator<Element> GetEnumerator()
        {
            return m_elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One transaction at a time is open on a document.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document m_document;

        public Transaction(Document document, string name)
        {
            m_document = document;
        }

        /// <summary>
        /// Start and RollBack return nothing here, where the host returns a TransactionStatus, and
        /// this stub has no Commit.
        /// </summary>
        public void Start()
        {
            if (m_document.OpenTransaction != null)
                throw new InvalidOperationException("A transaction is already open.");
            m_document.OpenTransaction = this;
        }

        public void RollBack()
        {
            if (m_document.OpenTransaction != this)
                throw new InvalidOperationException("The transaction has not been started.");
            m_document.OpenTransaction = null;
        }

        /// <summary>
        /// A transaction still open when it is disposed is rolled back.
        /// </summary>
        public void Dispose()
        {
            if (m_document.OpenTransaction == this)
                RollBack();
        }
    }
}
