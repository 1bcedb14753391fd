/*
 * Nested types and control builders for MainFormSingle: a row pairing a PropertySet with one of
 * its items and a set flag, a property descriptor held as plain strings, and two static factories
 * for a bold header label and a read-only text box.
 */
using ElbeRel.Licensing;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Core;
using ElbeRel.Core.Export;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        private class PropertyRow
        {
            public bool IsSet { get; set; }
            public PropertySet  Set      { get; set; }
            public PropertySetItem Property { get; set; }
        }


        internal static Label CreateHeaderLabel(string v) => new Label() {
            Text=v, Dock=DockStyle.Top, Height=22, TextAlign=ContentAlignment.MiddleLeft,
            Padding=new Padding(6,2,6,0), Font=new Font("Microsoft Sans Serif",9f,FontStyle.Bold) };
        /// <summary>
        /// Word wrap is off and both scroll bars are on, so long lines scroll sideways instead of
        /// breaking.
        /// </summary>
        internal static TextBox CreateReadOnlyTextBox(string v)
        {
            var t=new TextBox() { Dock=DockStyle.Fill, Font=new Font("Consolas",9f) };
            t.Multiline=true; t.ReadOnly=true; t.ScrollBars=ScrollBars.Both;
            t.WordWrap=false; t.Text=v;
            return t;
        }

        public class PsetPropertyItem
        {
            public string Var  { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public string Default { get; set; }
        }
    }
}
