/*
 * Draws text with IMGUI by copying each glyph's region of a Font's texture atlas, and measures it
 * from the same CharacterInfo data. Glyph sizes and advances are divided by scale, so a larger
 * scale gives smaller text. TexturedGUITextArea wraps words into lines using TexturedGUILabelSize,
 * then draws each line through TexturedGUILabelBackground, which also fills the background and
 * returns the line height. TexturedGUILabel draws a single line with no background.
 */
using UnityEngine;

public class FontsBitmaps 
{	
	public const int ALIGN_MIDDLE				= 0;
	public const int ALIGN_LEFT					= 1;
	public const int ALIGN_RIGHT				= 2;
	public const float DEFAULT_SCALE			= 1.5f;
	
	/// <summary>
	/// Greedy word wrap: words are added while the measured width of the line plus the next word
	/// and a space stays under r1.width. Returns the summed height of all lines, each counting its
	/// tallest glyph plus 2 pixels.
	/// </summary>
	public static int TexturedGUITextArea( Rect r1, string s, Font f, float scale, int align, Color _color ) {
    
        string[] words = s.Split(' ');      // cut the string into words
        int height = 0;
        int posWords = 0;
        
        while( posWords < words.Length ) {
            
            string line = string.Empty;
            float fsize = 0.0f;
            
            while( posWords < words.Length && (fsize = TexturedGUILabelSize( line + words[posWords] + " ", f, scale)) < r1.width ) {
                line += words[posWords] + " ";            
                posWords++;            
            }
            
            // A word wider than the rectangle on its own would leave the line empty; it is placed
            // alone so posWords always advances and the loop ends.
            if( line.Length == 0 ) {
                line = words[posWords] + " ";
                posWords++;
            }
            
            // Each line starts below the previous ones by the height accumulated so far, while
            // keeping the full r1.height.
            Vector2 size = TexturedGUILabelBackground( new Rect( r1.x, r1.y + height, r1.width, r1.height), line, f, scale, align, _color );
            height += (int) ( size.y + 2 );
        }
        
        return height;
    }		
	
	public static Vector2 TexturedGUILabel( Rect r1, string s, Font f, float scale, int align = ALIGN_MIDDLE ) {
        // Yellow is the "no background" value checked in TexturedGUILabelBackground.
        return TexturedGUILabelBackground( r1, s, f, scale, align, Color.yellow );
    }	
	
	/// <summary>
	/// Yellow means no background; any other color stretches a new 1x1 texture of that color over
	/// r1, destroyed once drawn. Returns the drawn width and the tallest glyph height.
	/// </summary>
	public static Vector2 TexturedGUILabelBackground(Rect r1, string s, Font f, float scale, int align, Color _color ) {
    
        Vector2 size = new Vector2();
        
        if ( _color != Color.yellow )
		{
			Texture2D tmpTexture = new Texture2D( 1, 1 );
			tmpTexture.SetPixel( 0, 0, _color );
			tmpTexture.Apply();
			
			GUI.DrawTexture( r1, tmpTexture );
			Object.Destroy( tmpTexture );
		}
			
        // Without a font texture nothing is drawn and the returned size stays zero.
        if( f.material.mainTexture ) {
            float string_size = TexturedGUILabelSize(s, f, scale);
            switch( align ) {
                case ALIGN_MIDDLE :
                    // Example: a 200-pixel-wide rectangle and a 120-pixel string move x right by
                    // 40, centring the text.
                    r1.x += ( r1.width - string_size ) / 2;
                break;
                case ALIGN_LEFT :
                    r1.x = r1.x;
                break;
                case ALIGN_RIGHT :
                    r1.x += r1.width - string_size;
                break;
            }
            float real_pos_x = 0;
            float real_pos_y = 0;
            for( int i = 0; i < s.Length; i++ ) {
                char character = s[i];
                CharacterInfo info = new CharacterInfo();
                if( f.GetCharacterInfo( character, out info ) ) {
                    // The space character is only advanced past, never drawn, and does not count
                    // toward the line height.
                    if( info.index == 32 ) {
                        real_pos_x += info.vert.width / scale;
                        // The two additions together advance by info.width / scale; a glyph width
                        // of 20 at scale 2 moves the pen 10 pixels.
                        real_pos_x += ( info.width - info.vert.width ) / scale;
                    } else {
                        if( info.flipped ) {
                            // Flipped glyphs are drawn under a 90-degree rotation about the glyph
                            // origin, with the UV rectangle reversed on both axes.
                            Matrix4x4 restoreMatrix = GUI.matrix;
                            GUIUtility.RotateAroundPivot( 90, new Vector2( r1.x + real_pos_x + info.vert.x, r1.y - info.vert.y) );
                            GUI.DrawTextureWithTexCoords( new Rect( r1.x + real_pos_x + info.vert.x, real_pos_y + r1.y,  -info.vert.height / scale, -info.vert.width / scale ), f.material.mainTexture, new Rect( info.uv.x + info.uv.width, info.uv.y + info.uv.height, -info.uv.width, -info.uv.height ) );
                            GUI.matrix = restoreMatrix;  //Important line!! This line restores the matrix to its orginal state                                    
                        } else {
                            // The rectangle height is -info.vert.height / scale, the same value
                            // tracked as the line height below.
                            GUI.DrawTextureWithTexCoords( new Rect( r1.x + real_pos_x + info.vert.x, real_pos_y + r1.y,  info.vert.width / scale, -info.vert.height / scale ), f.material.mainTexture, info.uv );
                        }                      
                        real_pos_x += info.vert.width / scale;
                        real_pos_x += ( info.width - info.vert.width ) / scale;
                        // size.y keeps the largest drawn glyph height seen on the line.
                        size.y = size.y < -info.vert.height / scale ? -info.vert.height / scale : size.y;
                    }
                }
            }
            size.x = real_pos_x;
        }
        return size;
    }
	
	public static float TexturedGUILabelSize(string s, Font f, float scale) {
        // Null or empty text measures -1; with no font texture the result is 0.
        if( s == null || s.Length == 0 ) return -1;
        float size = 0;
        if( f.material.mainTexture ) {
            float real_pos_x = 0;
            float real_pos_y = 0;
            for( int i = 0; i < s.Length; i++ ) {
                char character = s[i];
                CharacterInfo info = new CharacterInfo();
                // Characters the font lacks add no width.
                if( f.GetCharacterInfo( character, out info ) ) {
                    real_pos_x += info.vert.width / scale;
                    real_pos_x += ( info.width - info.vert.width ) / scale;
                }
            }
            size = real_pos_x;
        }
        return size;
   }	
}
