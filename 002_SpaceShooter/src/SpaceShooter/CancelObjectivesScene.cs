/*
 * Shows a message box that lists canceled objectives. Init stacks four row panels below the box's
 * top-left corner and puts a cross icon on each row that has an objective. Render then draws each
 * objective's name and two data strings over its row before the base box renders. The rows are
 * kept in panels so Render can place text against them, so Init has to run before Render.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using MyFramework;

namespace SpaceShooter
{
    public class CancelObjectivesScene : MessageBoxScene 
    {
        public class CanceledObjective
        {
            public string name;
            public string data1;
            public string data2;
        }

        List< CanceledObjective >   objs;

        /// <summary>
        /// Holds the row panels that Init creates, indexed in the same order as objs so Render can
        /// align objective i with row i.
        /// </summary>
        MyFramework.Gui.Panel[]     panels = new MyFramework.Gui.Panel[ 5 ];

        public CancelObjectivesScene( string txt, List< CanceledObjective > list ) : base( txt )
        {
            objs = list;
        }

        public override void Init( GraphicsDevice device )
        {
            base.Init( device );

            Vector2 pos = mainPanel.position;
            pos.X += 0.05f;
            pos.Y += 0.15f;

            for( int i = 0; i < 4; i++ )
            {
                MyFramework.Gui.Panel panel = new MyFramework.Gui.Panel();

                panel.size = mainPanel.size;
                panel.size.X -= 0.1f;
                panel.size.Y = 0.08f;
                panel.position = pos;
                panel.texture = "mbox";
                panel.color = PersistentData.instance.UIColor;
                gui.AddPanel( panel );

                panels[ i ] = panel;

                if( i < objs.Count )
                {
                    MyFramework.Gui.Panel cross = new MyFramework.Gui.Panel();

                    // The cross is a square sized from the row height minus 0.04 and inset by
                    // 0.02, so it sits inside the left end of its row.
                    cross.size = Device.instance.GetSquareSize( panel.size.Y ) - Device.instance.GetSquareSize( 0.04f );
                    cross.position = panel.position + Device.instance.GetSquareSize( 0.02f );
                    cross.texture = "ui/cross";
                    gui.AddPanel( cross );
                }

                // The step of 0.081 is the 0.08 row height plus a small gap, so the stacked rows
                // don't overlap.
                pos.Y += 0.081f;
            }
        }

        public override void Render( GraphicsDevice device )
        {
            int i = 0;
            Vector2 pos;
            foreach( CanceledObjective obj in objs )
            {
                pos = panels[ i ].position;
                pos.X += 0.04f;
                pos.Y += panels[ i ].size.Y * 0.5f;
                pos = Device.instance.ConvertToScreenCoords( pos );
                // Centres the name vertically: the row's mid-height is converted to screen pixels,
                // then half the text height is subtracted.
                pos.Y -= Text.instance.getDimensions( obj.name ).Y * 0.5f;
                SceneText.AddText( obj.name, pos, Color.Black );

                pos = panels[ i ].position;
                pos.X += panels[ i ].size.X * 0.5f;
                pos = Device.instance.ConvertToScreenCoords( pos );
                SceneText.AddText( obj.data1, pos, Color.White );

                // data2 goes one data1 line-height below data1, and both start at the row's
                // horizontal middle.
                pos.Y += Text.instance.getDimensions( obj.data1 ).Y;
                SceneText.AddText( obj.data2, pos, Color.White );
                i++;
            }

            base.Render( device );
        }
    }
}
