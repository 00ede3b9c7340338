// Namespaces that the project's files use without a using line. WinForms and Drawing names are
// aliased one by one: their whole namespaces would hide the project's own Point, Size, Brush,
// Panel, Binding and Orientation.
global using System;
global using System.Collections.Generic;
global using System.ComponentModel;
global using System.IO;
global using System.Linq;
global using System.Threading.Tasks;
global using System.Text.Json.Serialization;
global using Northwoods.Go.Models;
global using Cursor = System.Windows.Forms.Cursor;
global using Cursors = System.Windows.Forms.Cursors;
global using TextBox = System.Windows.Forms.TextBox;
global using Control = System.Windows.Forms.Control;
global using ScrollEventArgs = System.Windows.Forms.ScrollEventArgs;
global using ToolboxBitmapAttribute = System.Drawing.ToolboxBitmapAttribute;
global using System.Reflection;
global using System.Resources;
global using Northwoods.Go.Layouts;
global using Northwoods.Go.Tools;
global using Northwoods.Go.PanelLayouts;
