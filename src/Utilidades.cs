using Microsoft.Reporting.WinForms;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using GenericParsing;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using ZXing;
using ZXing.Common;	

namespace Util
{
    public static class Utilidades
    {
		#region Conversiones de strings a Bytes y viceversa
		public static byte[] GetBytesDesdeString(string str)
		{
			byte[] bytes = Encoding.GetEncoding(28591).GetBytes(str);
			return bytes;
		}

		public static string GetStringDesdeBytes(byte[] bytes)
		{
			string str = Encoding.GetEncoding(28591).GetString(bytes);
			return str;
		}

		public static void GuardarBytesEnArchivo(string path, byte[] bytes)
		{
			File.WriteAllBytes(path, bytes);
		}

		public static byte[] GetBytesDesdeArchivo(string ruta)
		{
			byte[] bytes = File.ReadAllBytes(ruta);
			return bytes;
		}

		public static void ConvertirAPcx(System.Drawing.Bitmap bmp, string rutaSalida)
		{
			int width = bmp.Width;
			int depth = bmp.Height;
			if (width <= 0 || depth <= 0)
				return;

			/*
				For 1-bit mono images, the palette data is encoded 
				as 1, bit/pixel. For CGA 4 color images, the palette 
				data is encoded in the last 16 bytes of the PCX file,
				and additionally, for a 640x200 CGA image, 
				the palette data is in Byte 18 of the PCX header. 
				For 16 color planar images, the palette data is encoded
				as 4, bits/pixel. For 256-color VGA images, the palette
				data is the last 768 bytes of the file. For 24 bit 
				images, no palette is needed, unless an 8 bit, 
				color mapped overlay image is included in the file. */

			int pcxWidth = (width + 7) / 8; // width of image in bytes, must be even
			ushort bytesPerScanLine = (ushort)((pcxWidth % 2 == 0) ? pcxWidth : (pcxWidth + 1));

			using (FileStream fs = new FileStream(rutaSalida, FileMode.Create, FileAccess.Write))
			{
				using (BinaryWriter bw = new BinaryWriter(fs))
				{

					//header del pcx
					byte[] header = new byte[128]; //estado inicial de header

					header[0] = 0x0a; // PCX identifier
					header[1] = 5; // PCX v5
					header[2] = 0x01; // RLE compression
					header[3] = 0x01; // bits per pixel per color plane
					BitConverter.GetBytes((ushort)0).CopyTo(header, 4); // xMin
					BitConverter.GetBytes((ushort)0).CopyTo(header, 6); // yMin
					BitConverter.GetBytes((ushort)(width - 1)).CopyTo(header, 8); // xMax
					BitConverter.GetBytes((ushort)(depth - 1)).CopyTo(header, 10); // yMax

					BitConverter.GetBytes((ushort)200).CopyTo(header, 12); // x-resolution of the creating device, in DPI
					BitConverter.GetBytes((ushort)200).CopyTo(header, 14); // y-resolution

					//paleta de colores por defecto
					header[16] = 0x00; // black
					header[17] = 0x00;
					header[18] = 0x00;
					header[19] = 0xFF; // white
					header[20] = 0xFF;
					header[21] = 0xFF;

					// the rest of the 16 bytes are for the 16-colors pallete

					header[64] = 0x00; // reserved
					header[65] = 0x01; // encode # of planes

					BitConverter.GetBytes(bytesPerScanLine).CopyTo(header, 66); // bytes per scan line
					BitConverter.GetBytes((ushort)(0x0001)).CopyTo(header, 68); // 0x0001 = Color/BW, 0x0002 = Grayscale

					bw.Write(header);

					//convertir a bytes para ordenarlo tal y como es el formato pcx,
					// este código es un poco guarro poro esa guarrada es mas rapida que un bmp.GetPixel(x,y) para pixel
					BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, depth), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
					int stride = bmpData.Stride; // Data width in bytes, including possibly meaningless padding bytes

					byte[] pixels = new byte[Math.Abs(stride) * depth]; // depth real multiplicado por ancho real del rgb

					// Copy the bitmap data into a managed byte array
					Marshal.Copy(bmpData.Scan0, pixels, 0, pixels.Length);
					bmp.UnlockBits(bmpData);

					//rgb a blanco y negro
					for (int y = 0; y < depth; y++)
					{
						byte[] scanLine = new byte[bytesPerScanLine];
						for (int i = 0; i < bytesPerScanLine; i++)
							scanLine[i] = 0xFF; // inicio en escala blanco backgorund

						int id = y * stride;
						for (int x = 0; x < width; x++)
						{
							// transformar rgb a monochrome
							int pixelId = id + (x * 3);
							byte pixelB = pixels[pixelId];
							byte pixelG = pixels[pixelId + 1];
							byte pixelR = pixels[pixelId + 2];

							bool bPixel = ((pixelR + pixelG + pixelB) / 3) < 128;

							if (bPixel)  //si es oscuro, el bit queda en negro
							{
								int bIdx = x / 8;
								int bOffset = 7 - (x % 8);
								scanLine[bIdx] &= (byte)~(1 << bOffset);
							}
						}

						// basado en que si el byte es menor a 192 el byte lo toma como un byte en si
						for (int i = 0; i < bytesPerScanLine; i++)
						{
							byte data = scanLine[i];
							if ((data & 0xC0) == 0xC0) bw.Write((byte)0xC1);
							bw.Write(data);
						}
					}
				}
			}
		}
		#endregion


		#region Conversor de DataGridView a DataTable
		/**
		 * Funcion que convierte un datagridview a un datatable
		 * COLUMNAS INICIALES: debe existir un columns inicial, en el caso que se tengan 
		 * DOS COLUMNAS INICIALES SE TOMA EL VALUEMEMBER PARA ASIGNAR AL DATATABLE
		 * @param $dgv es el datagridview a convertir
		 * @return $datatable retorna un datatable con los valores
		 * **/
		public static DataTable ConvertirADataTable(DataGridView miDataGrid)
		{
			DataTable myDataTable = new DataTable();
			if ((miDataGrid.DataSource != null))
				return (DataTable)miDataGrid.DataSource;
			else
			{
				foreach (DataGridViewColumn c in miDataGrid.Columns)
				{
					Type valueType = c.ValueType;
					if (c is DataGridViewComboBoxColumn)
					{
						valueType = typeof(string);
					}
					else
					{
						if ((valueType == null))
						{
							valueType = typeof(object);
						}
						else
						{
							if (c is DataGridViewCheckBoxColumn)
							{
								valueType = typeof(bool);
							}
						}
					}
					DataColumn dtColumn = new DataColumn(c.Name, valueType);
					myDataTable.Columns.Add(dtColumn);
				}
				int limiteColumnas = myDataTable.Columns.Count;
				foreach (DataGridViewRow dgr in miDataGrid.Rows)
				{
					if (dgr.IsNewRow)
						continue;
					if ((dgr.Cells[0].Value != null))
					{
						DataRow dRow = myDataTable.NewRow();
						for (var x = 0; x <= limiteColumnas - 1; x++)
						{
							var cell = dgr.Cells[x];

                            /* para combobox es mejor tomar el string formateado visualmente en la celda valor id */
                            if (cell is DataGridViewComboBoxCell)
                            {
								//combo: mostrar valor visulamente al celda no el id
                               dRow[x] =  cell.FormattedValue ?? DBNull.Value;
                            }
                            else
                            {
								//otro tipo de celda: tomar uso nativo de datatable
                                dRow[x] = cell.Value ?? DBNull.Value;
                            }

						}
						myDataTable.Rows.Add(dRow);
					}
				}
				return myDataTable;
			}
		}
		#endregion

		public static string ConvertirAMoneda(string cadena)
		{
			int contador = 0;
			bool esNegativo = false;
			string decimales = "";
			string decimalesPostLimite = "";

			if (cadena.StartsWith("-"))
			{
				cadena = cadena.Replace("-", "");
				esNegativo = true;
			}

			if (cadena.Contains("-"))
			{
				string[] splitDecimales = cadena.Split("-".ToCharArray());
				if (splitDecimales.GetLength(0) > 0) { cadena = splitDecimales[0]; }
				if (splitDecimales.GetLength(0) > 1) { decimalesPostLimite = splitDecimales[1]; }
			}

			if (cadena.Contains(separador))
			{
				string[] splitDecimales = cadena.Split(separador.ToCharArray());
				if (splitDecimales.GetLength(0) > 0) { cadena = splitDecimales[0]; }
				if (splitDecimales.GetLength(0) > 1) { decimales = splitDecimales[1]; }
			}
			

			for (int i = cadena.Length; i > 0; i--)
			{
				if (contador == 3)
				{
					cadena = cadena.Insert(i, ".");
					contador = 0;
				}
				contador++;
			}

			if (esNegativo)
				cadena = "-" + cadena;
			if (!decimales.Equals(""))
				cadena = cadena + "," + decimales;
			if (!decimalesPostLimite.Equals(""))
				cadena = cadena + "-" + decimalesPostLimite;

			return cadena;
		}

		public static string ConvertirACapital(string cadena)
		{
			cadena = cadena.ToLower();
			return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cadena);
		}

		public static decimal ConvertirADecimal(string valor)
		{
			if (decimal.TryParse(valor, out decimal salida))
				return salida;
			else
				return 0;

		}

		public static ListViewItem[] ConvertirAListviewItem(DataTable dt)
		{
			ListViewItem[] listviewItems = new ListViewItem[dt.Rows.Count];
			int itm = 0;
			foreach (DataRow row in dt.Rows)
			{
				ListViewItem item = new ListViewItem(row[0].ToString());
				for (int i = 1; i < dt.Columns.Count; i++)
				{
					if (row[i].ToString().Equals("True"))
						item.SubItems.Add("Si");
					else if (row[i].ToString().Equals("False"))
						item.SubItems.Add("No");
					else
						item.SubItems.Add(row[i].ToString());
				}
				listviewItems[itm] = item;
				itm++;
			}
			return listviewItems;
		}

		/**
		 * FUNCION QUE TOMA OBJETIVO PASARLO A KG o a LT, KG y LT no se convierten ya 
		 * que son medidas objetivo
		 * **/
		public static decimal GetTamanoGranel(DataTable conversiones, string tamano, string unidadMedida)
		{
			decimal resultado = decimal.Parse(tamano);
			if (!unidadMedida.ToUpper().Equals("KG") & !unidadMedida.ToUpper().Equals("LT"))
			{
				foreach (DataRow row in conversiones.Rows)
				{
					if (row["Desde"].ToString().ToUpper().Equals(unidadMedida.ToUpper()) & row["Hasta"].ToString().ToUpper().Equals("KG") | row["Desde"].ToString().ToUpper().Equals(unidadMedida.ToUpper()) & row["Hasta"].ToString().ToUpper().Equals("LT"))
					{
						string operando = row["Operando"].ToString();
						string factor = row["Factor"].ToString();
						if (operando.Equals("*"))
							resultado = decimal.Parse(tamano) * decimal.Parse(factor);
						else if (operando.Equals("/"))
							resultado = decimal.Parse(tamano) / decimal.Parse(factor);
					}
				}
			}
			return resultado;
		}

		public static string GetUnidadMedidaGranel(DataTable conversiones, string unidadMedida)
		{
			string resultado = unidadMedida;

			if (!unidadMedida.ToUpper().Equals("KG") & !unidadMedida.ToUpper().Equals("LT"))
			{
				foreach (DataRow row in conversiones.Rows)
				{
					if (row["Desde"].ToString().ToUpper().Equals(unidadMedida.ToUpper()) & row["Hasta"].ToString().ToUpper().Equals("KG") | row["Desde"].ToString().ToUpper().Equals(unidadMedida.ToUpper()) & row["Hasta"].ToString().ToUpper().Equals("LT"))
					{
						resultado = row["Hasta"].ToString();
					}
				}
			}
			return resultado;
		}


		/**
		 * Funcion que convierte total de unidad medida a otra unidad medida
		 * **/
		public static decimal ConvertirUnidadMedida(DataTable conversiones, 
		                                            string cantidadOTamano, string desde, string hasta)
		{
			decimal resultado = decimal.Parse(cantidadOTamano);

			if (!desde.ToUpper().Equals(hasta.ToUpper()))
			{
				foreach (DataRow row in conversiones.Rows)
				{
					if (row["Desde"].ToString().ToUpper().Equals(desde.ToUpper()) && row["Hasta"].ToString().ToUpper().Equals(hasta.ToUpper()))
					{
						string operando = row["Operando"].ToString();
						string factor = row["Factor"].ToString();
						if (operando.Equals("*"))
							resultado = decimal.Parse(cantidadOTamano) * decimal.Parse(factor);
						else if (operando.Equals("/"))
							resultado = decimal.Parse(cantidadOTamano) / decimal.Parse(factor);
					}
				}
			}

			return resultado;
		}

		#region Conversiones de Datagridview a Json y Viceversa
		public static DataRow ConvertirDataGridViewRowADataRow(DataGridViewRow dgr)
		{
			return ((DataRowView)dgr.DataBoundItem).Row;
		}
		#endregion

		#region importadores de csv, tablas html, etc
		/*
			NUGET: GenericParsing

			Fuente de información utilizada
			http://www.codeproject.com/Articles/9258/A-Generic-Parser-for-C

			Decargar desde Nuget Console: Install-Package GenericParsing

		*/

		public static DataTable ImportarCSVaDataTable(string ruta, string separadorColumnas, string delimitadorTexto, 
			                                          int primeraFila, bool primeraFilaTitulo)
		{
			DataTable dt = new DataTable();
			using (GenericParser parser = new GenericParser())
			{
				parser.SetDataSource(ruta);

				parser.ColumnDelimiter = separadorColumnas.ToCharArray()[0]; //para excel y calc es ,
				parser.FirstRowHasHeader = primeraFilaTitulo;
				parser.SkipStartingDataRows = primeraFila;
				parser.MaxBufferSize = 4096;

				//para excel y calc es “ o no existe
				if (delimitadorTexto != string.Empty)
					parser.TextQualifier = delimitadorTexto.ToCharArray()[0];

				bool agregarColumnas = true;
				while (parser.Read())
				{
					if (agregarColumnas)
					{
						for (int i = 1; i <= parser.LargestColumnCount; i++)
							dt.Columns.Add(parser.GetColumnName(i));
						agregarColumnas = false;
					}

					DataRow dr = dt.NewRow();

					foreach (DataColumn col in dt.Columns)
					{
						dr[col] = parser[dt.Columns.IndexOf(col)];
					}

					dt.Rows.Add(dr);
				}
			}
			return dt;
		}

		public static DataTable ImportarTablaHTMLaDataTable(string HTML)
		{
			var document = new HtmlDocument();
			document.LoadHtml(HTML);
			var headers = document.DocumentNode.SelectNodes("//tr/th") ?? new HtmlNodeCollection(null);

			var table = new DataTable();
			foreach (var header in headers)
				table.Columns.Add(header.InnerText);

			// Sin encabezados, las columnas toman los nombres por omisión (Column1, Column2...)
			foreach (var row in document.DocumentNode.SelectNodes("//tr[td]") ?? new HtmlNodeCollection(null))
			{
				string[] celdas = row.SelectNodes("td").Select(td => td.InnerText).ToArray();
				while (table.Columns.Count < celdas.Length)
					table.Columns.Add();
				table.Rows.Add(celdas);
			}
			return table;
		}
		#endregion

		/**
		 * Permitir importar un excel o intercambiar datos desde un excel
		 * al sistema con copy paste y el control DataGridView, el dgv tiene que tener 
		 * la propiedad ClipboardCopyMode en true (o EnableWithotHeaderText también)
		 * */
		public static void ImportarPegando(DataGridView dgv, KeyEventArgs e)
		{
			//Copy data copiling from an excel file
			if (e.Control && e.KeyCode == Keys.V)
			{
				string clipboardText = Clipboard.GetText();
				string[] lines = clipboardText.Split('\n');

				int row = dgv.CurrentCell.RowIndex;
				int col = 0;
				bool primeraVez = true;
				foreach (string line in lines)
				{
					string faltaEnValor = "";
					//si mi cuenta de campos por línea es diferente al
					//de columnas del dgv, entonces completo campos sobrantes
					if (line.Split('\t').GetLength(0) != dgv.Columns.Count & primeraVez)
					{
						//completo la cantidad que falta
						int faltantes = dgv.Columns.Count - line.Split('\t').GetLength(0);
						for (int i = 0; i < faltantes; i++)
						{
							faltaEnValor += "\t";

						}
					}
					primeraVez = false;

					if (row < dgv.RowCount && line.Length > 0)
					{
						dgv.Rows.Add();
						string[] values = (line + faltaEnValor).Split('\t');

						//no uso el dgv.rows.add() pq aumenta el tiempo del glitch, raro.
						for (int i = 0; i < values.GetLength(0); i++)
						{
							if (col + i < dgv.ColumnCount)
							{
								dgv[col + i, row].Value = Convert.ChangeType(values[i], dgv[col + i, row].ValueType);
							}
							else
							{
								break;
							}
						}

						row++;
					}
					else
					{
						break;
					}
				}
			}
		}

		public static String getSeparadorDecimales()
		{
			return separador;
		}

		public static void VisualizadorTexto(string texto, Form padre)
		{
			new VisualizadorTexto(texto, padre);
		}

		public static void VisualizadorTabla(DataTable datos, Form padre)
		{
			new VisualizadorTabla(datos, padre);
		}

		/**
		 * Devuelve el código html identico a lo que se ve navengando
		 * en web (cualquier página), 
		 * */
		public static string GetHTMLfromURL(string url)
		{
			HttpWebRequest wrGETURL = (HttpWebRequest)WebRequest.Create(url);
			wrGETURL.Method = "GET";
			using (WebResponse objResponse = wrGETURL.GetResponse())
			using (StreamReader sr = new StreamReader(objResponse.GetResponseStream(), Encoding.UTF8))
			{
				string resultado = sr.ReadToEnd();
				return resultado;
			}
		}
		#region Cosas para manejo de datagridview
		public static void FillAllCells(DataGridView datagrid, bool forzarFill)
		{
			getFillAllCells(datagrid, forzarFill, 50);
		}

		/// <summary>
		/// Sobrecarga con parámetro de ancho mínimo personalizable
		/// </summary>
		/// <param name="datagrid">DataGridView</param>
		/// <param name="forzarFill">Ignorar restricciones?</param>
		/// <param name="anchoMinimoColumna">Ancho mínimo en píxeles para cada columna (default 50)</param>
		public static void FillAllCells(DataGridView datagrid, bool forzarFill, int anchoMinimoColumna)
		{
			getFillAllCells(datagrid, forzarFill, anchoMinimoColumna);
		}

		private static void getFillAllCells(DataGridView datagrid, bool forzarFill, int anchoMinimoColumna)
		{
			try
			{
				if (datagrid == null || datagrid.Columns.Count == 0) return;

				// Suspendemos el layout para evitar redibujados parciales y mejorar rendimiento
				datagrid.SuspendLayout();
				datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

				// Identificar columnas visibles
				var columnasVisibles = datagrid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
				if (columnasVisibles.Count == 0) return;

				// Calcular ancho disponible real
				int anchoDisponible = datagrid.ClientSize.Width;
				if (datagrid.RowHeadersVisible)
				{
					anchoDisponible -= datagrid.RowHeadersWidth;
				}

				// Ajustar por barra vertical si está visible (o probable que lo esté)
				bool hayScroll = (datagrid.Rows.Count * datagrid.RowTemplate.Height) > datagrid.ClientSize.Height;
				if (hayScroll)
				{
					anchoDisponible -= SystemInformation.VerticalScrollBarWidth;
				}

				// Calcular ancho ideal estimado de cada columna
				var anchosIdeales = new Dictionary<int, int>();
				int anchoNecesario = 0;

				foreach (DataGridViewColumn col in columnasVisibles)
				{
					col.MinimumWidth = anchoMinimoColumna;

					// Ancho preferido según el contenido de todas las celdas
					int anchoEstimado = col.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false);
					
					// Forzamos un ancho mínimos razonable
					int anchoFinal = Math.Max(anchoEstimado, anchoMinimoColumna);
					
					anchosIdeales[col.Index] = anchoFinal;
					anchoNecesario += anchoFinal;
				}

				// Aplicar lógica de ajuste
				if (forzarFill || anchoDisponible > anchoNecesario)
				{
					// Distribución Equitativa (Stretch)
					int anchoSobrante = anchoDisponible - anchoNecesario;
					
					// Protección contra división por cero o anchos negativos
					int anchoExtraPorColumna = anchoSobrante > 0 ? (anchoSobrante / columnasVisibles.Count) : 0;
					int resto = anchoSobrante > 0 ? (anchoSobrante % columnasVisibles.Count) : 0; // Píxeles sobrantes por división entera

					// Aplicar a cada columna
					foreach (var col in columnasVisibles) 
					{
						col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None; // Control total manual
						
						int nuevoAncho = anchosIdeales[col.Index] + anchoExtraPorColumna;
						
						// Repartir los pixeles del resto a la última columna
						if (col == columnasVisibles.Last())
						{
							nuevoAncho += resto;
						}

						// Aplicar ancho seguro: respetar MinimumWidth
						col.Width = Math.Max(nuevoAncho, col.MinimumWidth);
					}
				}
				else
				{
					// Modo "Al contenido" (cuando no se fuerza fill y las columnas exceden el ancho)
					foreach (var col in columnasVisibles) 
					{
						col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
						col.Width = anchosIdeales[col.Index];
					}
				}
			}
			catch (Exception ex)
			{
				// Fallback seguro sin logging pesado
				Debug.WriteLine("Error en FillAllCells: " + ex.Message);
			}
			finally
			{
				datagrid?.ResumeLayout();
			}
		}

		public static void FillAllCells(DataGridView datagrid, DataGridViewAutoSizeColumnMode autoSize, bool forzar_fill)
		{
			// Quitamos para que no se active ningun ajuste por defecto
			datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

			// Obtenemos el ancho total requerido para mostrar encabezados
			var totalWidth = 0;
			var columnas = 0;
			foreach (DataGridViewColumn c in datagrid.Columns)
			{
				if (c.Visible)
				{
					c.MinimumWidth = 40; // establecemos un ancho mínimo de 40
					totalWidth += c.GetPreferredWidth(autoSize, false); // Ancho deseado de la columna de acuerdo con el tipo de ajuste
					columnas++;
				}
			}

			if (columnas > 0)
			{

				int completarConEstaCantidadDePixeles = 0;

				if (forzar_fill)
				{
					//ajustamos al ancho del datagrid View, para que ocupe completamente toda la zona disponible
					datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
					completarConEstaCantidadDePixeles = (datagrid.Width - (totalWidth) - datagrid.RowHeadersWidth) / columnas;
					if (completarConEstaCantidadDePixeles < 0) completarConEstaCantidadDePixeles = 0;

					foreach (DataGridViewColumn column in datagrid.Columns)
					{
						column.Width = column.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false) + completarConEstaCantidadDePixeles;
					}
				}
				else
				{
					//si no sobrepasa el ancho de url datagridview ajustamos al tamaño de las columnas
					if ((totalWidth + datagrid.RowHeadersWidth) < datagrid.Width)
					{
						//ajustamos al ancho del datagrid View, para que ocupe completamente toda la zona disponible
						//ajustar según el modo
						datagrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
						completarConEstaCantidadDePixeles = (datagrid.Width - (totalWidth) - datagrid.RowHeadersWidth) / columnas;
						if (completarConEstaCantidadDePixeles < 0) completarConEstaCantidadDePixeles = 0;

						foreach (DataGridViewColumn column in datagrid.Columns)
						{
							column.Width = column.GetPreferredWidth(autoSize, false) + completarConEstaCantidadDePixeles;
						}

					}
					else
					{
						//ajustar según el modo
						datagrid.AutoSizeColumnsMode = (DataGridViewAutoSizeColumnsMode)autoSize;
						//asignamos ancho de acuerdo con el contenido de cada columna
						foreach (DataGridViewColumn column in datagrid.Columns)
						{
							column.Width = column.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false);
						}
					}
				}
			}
		}

		/* Función que separa palabras si es que el nombre del campo a mostrar en una tabla están como MiBuenaPalabra
		 * el parámetro preservarAcronímos es una opción para que si hay doble mayúscula al fín ej: dataXML lo deje junto
		 * De lo contrario quedaría como Data XML (opcional)
		 */
		public static string AgregarEspaciosEnLetraCapital(string texto, bool preservarAcronimos)
		{
			if (texto == null || texto == string.Empty)
				return string.Empty;
			var newText = new StringBuilder(texto.Length * 2);
			newText.Append(texto[0]);
			for (int i = 1; i < texto.Length; i++)
			{
				if (char.IsUpper(texto[i]))
					if ((texto[i - 1] != ' ' && !char.IsUpper(texto[i - 1])) ||
					   (preservarAcronimos && char.IsUpper(texto[i - 1]) &&
						i < texto.Length - 1 && !char.IsUpper(texto[i + 1])))
						newText.Append(' ');
				newText.Append(texto[i]);
			}
			return newText.ToString();
		}


		/**
		 * Esta función toma un datatable y lo transpone, es decir: filas a columnas. 
		 * está bien adaptada para que filas encabezados queden como texto + ":" - https://stackoverflow.com/questions/6044303/how-to-transpose-a-datatable
		 * y se incluye un parámetro para fraccionar en varias columnas o un Int.
		 * la condición es que el número de registros, debe ser mayor o igual a la cantidad de registros por columna deseada, porque 
		 * si por ejemplo pongo que quiero 5 registros por columna y he seleccionado 4 registros, dará error.
		 * 
		 * conEspaciador dice si queremos o no una columna en blanco (true) que sirva como espacio visual entre las 
		 * tablas rotadas.
		 * 
		 * el método consta de 2 partes
		 * la rotación simple y el fraccionamiento requerido, si no lo requiere, entrega la tabla rotada tipo envase vacío
		 * y en caso contrario, aplica una secuencia de rotación adicional, respecto a la data rotada básica
		 * */
		public static DataTable TransponerTabla(DataTable inputTable, int dividirResultadosEn, bool conEspaciador)
		{
			//ROTACION DE LA TABLA BASICA
			DataTable dtTransposed = new DataTable();
			dtTransposed.Columns.Add();

			// Adding Columns
			foreach (DataRow row in inputTable.Rows)
			{
				dtTransposed.Columns.Add();
			}

			// Adding Rows
			for (int i = 0; i <= inputTable.Columns.Count - 1; i++)
			{
				DataRow newRow = dtTransposed.NewRow();
				newRow[0] = inputTable.Columns[i].ColumnName + ":";

				for (int j = 0; j <= inputTable.Rows.Count - 1; j++)
				{
					newRow[j + 1] = inputTable.Rows[j][i].ToString();
				}
				dtTransposed.Rows.Add(newRow);
			}

			//-----------------------
			//FRACCIONAMIENTO COLUMNAS
			if (dividirResultadosEn > 1)
			{
				//AGREGADO CON LA INTENCION DE OBTENER K RESULTADOS AGRUPADOS EN COLUMNAS
				//digamos la cantidad de longitud vertical se puede separar en: 0, 1, 2 o más columnas
				//ejemplo 2 registros +  cantidadDeColumnasDeseadas(3) = 2 + 3 = 5 registros

				int cantCamposPorColumna = 0; //este lo conjugo con los de nuevo campo rotado				
				int cantidadCampos = 0; //total de registros
				int cantidadDeColumnasDeseadas = dividirResultadosEn;

				cantCamposPorColumna = dtTransposed.Columns.Count;
				cantidadCampos = dtTransposed.Rows.Count / cantidadDeColumnasDeseadas;

				if ((decimal)dtTransposed.Rows.Count / cantidadDeColumnasDeseadas % 1 > 0)
				{
					cantidadCampos += 1;
				}

				DataTable rotado = new DataTable();
				for (int i = 0; i < cantidadDeColumnasDeseadas * cantCamposPorColumna; i++)
				{
					rotado.Columns.Add();
				}

				int campoEspaciadorDeColumnas = 0;
				if (conEspaciador)
				{
					for (int i = 0; i < cantidadDeColumnasDeseadas - 1; i++)
					{
						rotado.Columns.Add();
						campoEspaciadorDeColumnas++;
					}
				}
				//---


				//ahora calcular los datos y conjugar la sábana larga en k columnas
				for (int i = 0; i < cantidadCampos; i++)
				{
					DataRow nuevaFila = rotado.NewRow();

					//recorrer cada uno de los campos rotados, y trasladarlos a rotado nuevo, necesito una variable extra                
					for (int j = 0; j < cantCamposPorColumna; j++)
					{
						for (int c = 0; c < cantidadDeColumnasDeseadas; c++)
						{

							//si el registro 0 es 0, y si el registro 1 es 0 + cantidadRegistros, y el siguiente es 0 + cantidadRegistros * 2
							if ((i + c * cantidadCampos) >= dtTransposed.Rows.Count)
								nuevaFila[j + c * cantCamposPorColumna] = "";
							else
								nuevaFila[j + c * cantCamposPorColumna] = dtTransposed.Rows[i + c * cantidadCampos][j].ToString();

						}
					}
					rotado.Rows.Add(nuevaFila);
				}

				//agregado para dejar espacio vacio entre, lo huno es mudar columnas
				if (conEspaciador)
				{
					for (int k = 1; k <= campoEspaciadorDeColumnas; k++)
						rotado.Columns[rotado.Columns.Count - 1].SetOrdinal(k * cantCamposPorColumna + (k - 1));
				}
				return rotado;
			}
			return dtTransposed;
		}

		public static List<decimal> SumarCeldasDataGridView(DataGridViewSelectedCellCollection celdas, int redondeo)
		{
			decimal suma = 0;
			decimal promedio = 0;
			decimal diferencia = 0;
			/**
			 * suma: lo que es obio, la suma simple
			 * promedio: su distribución equitativa
			 * diferencia: al revés del promedio, la acumul de la diferencia
			 * */
			bool esPrimeraCelda = true;
			List<decimal> resultado = new List<decimal>();
			HashSet<DataGridViewColumn> columnasConNumerosInvalidos = new HashSet<DataGridViewColumn>();

			/* si la cselección no existe devuelvo table vacía */
			if (celdas == null || celdas.Count == 0)
			{
				resultado.AddRange(new decimal[3]);
				return resultado;
			}

			foreach (DataGridViewCell item in celdas)
			{
				if (columnasConNumerosInvalidos.Contains(item.OwningColumn))
				{
					continue;
				}

				if (item.Value == null || string.IsNullOrWhiteSpace(item.Value.ToString()))
				{
					continue;
				}

				if (decimal.TryParse(item.Value.ToString(), out decimal numero))
				{
					suma += numero;

					if (esPrimeraCelda)
					{
						diferencia = numero;
						esPrimeraCelda = false;
					}
					else
					{
						diferencia -= numero;
					}
				}
				else
				{
					columnasConNumerosInvalidos.Add(item.OwningColumn);
				}
			}

			if (celdas.Count > 0)
			{
				suma = Math.Round(suma, redondeo);
				promedio = Math.Round(suma / celdas.Count, redondeo);
				diferencia = Math.Round(Math.Abs(diferencia), redondeo);
			}
			
			resultado.Add(suma);
			resultado.Add(promedio);
			resultado.Add(diferencia);
			return resultado;
		}

		public static DataGridView CopiarDataGridView(DataGridView origen)
		{
			DataGridView copy = new DataGridView();

			if (copy.ColumnCount == 0)
			{
				foreach (DataGridViewColumn dgvc in origen.Columns)
				{
					copy.Columns.Add(dgvc.Clone() as DataGridViewColumn);
				}
			}
			for (int i = 0; i < origen.Rows.Count; i++)
			{
				DataGridViewRow row = (DataGridViewRow)copy.Rows[i].Clone();
				int intColIndex = 0;
				foreach (DataGridViewCell cell in origen.Rows[i].Cells)
				{
					row.Cells[intColIndex].Value = cell.Value;
					intColIndex++;
				}
				copy.Rows.Add(row);
			}
			return copy;
		}

		public static DataGridViewRow CopiarDataGridViewRow(DataGridViewRow origen)
		{
			DataGridViewRow copy = (DataGridViewRow)origen.Clone();
			for (int i = 0; i < origen.Cells.Count; i++)
			{
				copy.Cells[i].Value = origen.Cells[i].Value;
			}
			return copy;
		}

		public static void SetGridViewSortMode(DataGridView dgv, DataGridViewColumnSortMode sortMode)
		{
			foreach (DataGridViewColumn col in dgv.Columns)
				col.SortMode = sortMode;
		}

		public static void BuscarYColorearNoVigentes(DataGridView data, string nombreColumnaVigente, Color color)
		{
			foreach (DataGridViewRow row in data.Rows)
				if (!row.IsNewRow && !bool.Parse(row.Cells[nombreColumnaVigente].Value.ToString()))
				{
					row.DefaultCellStyle.BackColor = color;
				}
		}
		#endregion

		public static Bitmap GetCodigoBarra(TipoCodigoBarra tipoCodigo, string valorAcodificar, int ancho, int alto)
		{

			BarcodeWriter barcode = new BarcodeWriter();
			switch (tipoCodigo)
			{
				case TipoCodigoBarra.CODE128:
					barcode.Format = BarcodeFormat.CODE_128;
					break;
				case TipoCodigoBarra.EAN13:
                	barcode.Format = BarcodeFormat.EAN_13;
            		break;
				case TipoCodigoBarra.EAN8:
                	barcode.Format = BarcodeFormat.EAN_8;
            		break;
				case TipoCodigoBarra.UPCA:
                	barcode.Format = BarcodeFormat.UPC_A;
            		break;
				case TipoCodigoBarra.UPCE:
                	barcode.Format = BarcodeFormat.UPC_E;
            		break;
				default:
					barcode.Format = BarcodeFormat.CODE_128;
					break;
			}

			barcode.Options.Width = ancho;
			barcode.Options.Height = alto;
			barcode.Options.PureBarcode = true;

			// Create the bitmap and save it
			Bitmap newBitmap = barcode.Write(valorAcodificar);

			return newBitmap;
		}


		public static async Task<decimal> DolarObservado()
		{
			System.Net.ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);

			using (HttpClient client = new HttpClient())
			{
				try
				{
					string url = ConfigurationManager.AppSettings["UrlIndicadores"] ?? "https://api.boostr.cl/economy/indicators.json";

					HttpResponseMessage response = await client.GetAsync(url);
					response.EnsureSuccessStatusCode();
					string responseBody = await response.Content.ReadAsStringAsync();

					// Parsear el JSON
					var json = JObject.Parse(responseBody);

					// Verificar que el status sea "success"
					if (json["status"]?.ToString() == "success")
					{
						// Extraer el valor del dólar
						var dolarValue = (decimal)json["data"]["dolar"]["value"];
						return dolarValue;
					}
					else
					{
						throw new Exception("La API de Boostr.cl retornó un estado de error.");
					}
				}
				catch (Exception ex)
				{
					throw new Exception("Error al obtener el dólar desde Boostr.cl. " + ex.Message, ex);
				}
			}
		}

		public static async Task<decimal> EuroObservado()
		{
			System.Net.ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);

			using (HttpClient client = new HttpClient())
			{
				try
				{
					string url = ConfigurationManager.AppSettings["UrlIndicadores"] ?? "https://api.boostr.cl/economy/indicators.json";

					HttpResponseMessage response = await client.GetAsync(url);
					response.EnsureSuccessStatusCode();
					string responseBody = await response.Content.ReadAsStringAsync();

					// Parsear el JSON
					var json = JObject.Parse(responseBody);

					// Verificar que el status sea "success"
					if (json["status"]?.ToString() == "success")
					{
						// Extraer el valor del euro
						var euroValue = (decimal)json["data"]["euro"]["value"];
						return euroValue;
					}
					else
					{
						throw new Exception("La API de Boostr.cl retornó un estado de error.");
					}
				}
				catch (Exception ex)
				{
					throw new Exception("Error al obtener el euro desde Boostr.cl. " + ex.Message, ex);
				}
			}
		}
		public static SizeF Texto_getArea(string texto, Font fuente, Graphics e)
		{
			return e.MeasureString(texto, fuente);
		}

		public static float Texto_getAncho(string texto, Font fuente, Graphics e)
		{
			return e.MeasureString(texto, fuente).Width;
		}

		/// <summary>
		/// Calcula el ancho ideal necesario para mostrar el contenido largo sin recortarse
		/// </summary>
		public static int AnchoDespliegueCombobox(ComboBox combo)
		{
			if (combo == null) return 0;
			
			int anchoMaximo = combo.Width; // Ancho mínimo es el actual
			using (Graphics g = combo.CreateGraphics())
			{
				foreach (var item in combo.Items)
				{
					string texto = combo.GetItemText(item);
					int anchoTexto = (int)g.MeasureString(texto, combo.Font).Width;
					
					if (anchoTexto > anchoMaximo) 
					{
						anchoMaximo = anchoTexto;
					}
				}
			}
			
			// Padding extra para scrollbar
			return anchoMaximo + SystemInformation.VerticalScrollBarWidth;
		}

		public static int AnchoDespliegueCombobox(DataGridViewComboBoxColumn col)
		{
			using (var combo = new ComboBox())
			{
				// Configurar el combo temporal con los datos de la columna
				combo.Font = col.DataGridView?.Font ?? Control.DefaultFont;
				combo.DisplayMember = col.DisplayMember;
				combo.ValueMember = col.ValueMember;
				combo.BindingContext = new BindingContext();
				combo.DataSource = col.DataSource;
				
				// Si no hay DataSource, ver items manuales
				if (col.DataSource == null && col.Items.Count > 0)
				{
					foreach (var item in col.Items) combo.Items.Add(item);
				}

				return AnchoDespliegueCombobox(combo);
			}
		}

		/// <summary>
		/// Abre una vista previa/impresión de un reporte embebido (.rdlc) con múltiples DataSources.
		/// Requiere que el archivo RDLC se marque como "Embedded Resource".
		/// </summary>
		public static void AbrirReporteRDLC(string rutaEmbebidaRDLC, Dictionary<string, DataTable> dataSources, Form padre = null, string tituloVentana = "Vista Previa de Informe", Dictionary<string, string> parametros = null)
		{
			try
			{
				using (Form frmPreview = new Form())
				{
					// --- Control ReportViewer Clásico (WinForms) ---
					using (Microsoft.Reporting.WinForms.ReportViewer viewer = new Microsoft.Reporting.WinForms.ReportViewer())
					{
						viewer.Dock = DockStyle.Fill;
						viewer.ShowToolBar = false; // Ocultar la barra por defecto para poner una propia

						// Cargar el .rdlc embebido desde la ruta indicada
						System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
						using (Stream rdlcStream = assembly.GetManifestResourceStream(rutaEmbebidaRDLC))
						{
							if (rdlcStream == null)
							{
								throw new Exception("No se encontró el archivo de reporte '" + rutaEmbebidaRDLC + "' en el proyecto '" + assembly.GetName().Name + "'. Verifique que la propiedad 'Acción de compilación' (Build Action) del .rdlc esté configurada como 'Recurso embebido' (Embedded Resource).");
							}
							viewer.LocalReport.LoadReportDefinition(rdlcStream);
						}
						viewer.LocalReport.EnableExternalImages = true;

						// Limpiar las fuentes de datos precargadas en todo caso y re-agregarlas limpio
						viewer.LocalReport.DataSources.Clear();
						if (dataSources != null)
						{
							foreach (var kvp in dataSources)
							{
								if (kvp.Value != null)
									viewer.LocalReport.DataSources.Add(new ReportDataSource(kvp.Key, kvp.Value));
							}
						}

						// Asignar parámetros si existen
						if (parametros != null && parametros.Count > 0)
						{
							List<ReportParameter> reportParams = new List<ReportParameter>();
							foreach (var kvp in parametros)
							{
								if (kvp.Value != null) reportParams.Add(new ReportParameter(kvp.Key, kvp.Value));
							}
							if (reportParams.Count > 0) viewer.LocalReport.SetParameters(reportParams);
						}

						// Modo de despliegue
						viewer.SetDisplayMode(DisplayMode.PrintLayout);
						viewer.ZoomMode = ZoomMode.Percent;

						// --- Barra de Herramientas Panel ---
						ToolStrip toolStrip = CrearBarraHerramientasReporte(viewer, frmPreview);

						// --- Formulario ---
						frmPreview.Text = tituloVentana;
						frmPreview.StartPosition = FormStartPosition.CenterScreen;
						Rectangle workingArea = Screen.FromControl(padre ?? frmPreview).WorkingArea;
						int altoMaximo = (int)(workingArea.Height * 0.88);
						// Las hojas de real siempre son tipo Carta/A4 verticalmente, lo mejor es agrandar suavemente el alto
						int anchoPreferido = (int)(altoMaximo * 0.78) + 60;
						frmPreview.Size = new Size(anchoPreferido, altoMaximo);
						frmPreview.ShowIcon = false;

						// Acoplar controles
						frmPreview.Controls.Add(viewer);
						frmPreview.Controls.Add(toolStrip);

						// Refrescar y mostrar
						viewer.RefreshReport();
						if (padre != null)
							frmPreview.ShowDialog(padre);
						else
							frmPreview.ShowDialog();
					}
				}
			}
			catch (Exception ex)
			{
				new Mensaje(TipoMensaje.Error, "Ocurrió un error al generar la vista previa del reporte:\n" + ex.Message, ex, padre);
			}
		}

		/// <summary>
		/// Sobrecarga de compatibilidad: recibe un único DataTable con un nombre de Dataset
		/// </summary>
		public static void AbrirReporteRDLC(string rutaEmbebidaRDLC, string nombreDataSet, DataTable datos, Form padre = null, string tituloVentana = "Vista Previa de Informe", Dictionary<string, string> parametros = null)
		{
			var dataSources = new Dictionary<string, DataTable>
			{
				{ nombreDataSet, datos }
			};
			AbrirReporteRDLC(rutaEmbebidaRDLC, dataSources, padre, tituloVentana, parametros);
		}

		private static ToolStrip CrearBarraHerramientasReporte(Microsoft.Reporting.WinForms.ReportViewer viewer, Form frmPreview)
		{
			ToolStrip toolStrip = new ToolStrip();
			toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip.Padding = new Padding(8, 4, 8, 4);
			toolStrip.RenderMode = ToolStripRenderMode.System;
			toolStrip.Font = new Font("Segoe UI", 9F);

			// Botón Imprimir
			ToolStripButton btnImprimir = new ToolStripButton("🖨️  Imprimir");
			btnImprimir.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
			btnImprimir.Click += (s, e) =>
			{
				if (viewer.PrintDialog() == DialogResult.OK)
				{
					frmPreview.Close(); // Cerrar tras imprimir para una experiencia más fluida
				}
			};

			// Botón Exportar PDF
			ToolStripButton btnPdf = new ToolStripButton("📄  Guardar PDF");
			btnPdf.Click += (s, e) => ExportarReporteDirecto(viewer, "PDF", "Documento PDF (*.pdf)|*.pdf", "Reporte.pdf");

			// Botón Exportar Excel
			ToolStripButton btnExcel = new ToolStripButton("📊  Exportar Excel");
			btnExcel.Click += (s, e) => ExportarReporteDirecto(viewer, "EXCELOPENXML", "Libro de Excel (*.xlsx)|*.xlsx", "Reporte.xlsx");

			// Botón Ajustar Zoom
			ToolStripButton btnZoom = new ToolStripButton("🔍  Ajustar Zoom");
			btnZoom.Click += (s, e) =>
			{
				if (viewer.ZoomMode == ZoomMode.PageWidth) // PageWidth
					viewer.ZoomMode = ZoomMode.Percent;
				else
					viewer.ZoomMode = ZoomMode.PageWidth;
				viewer.RefreshReport();
			};

			toolStrip.Items.Add(btnImprimir);
			toolStrip.Items.Add(new ToolStripSeparator());
			toolStrip.Items.Add(btnPdf);
			toolStrip.Items.Add(btnExcel);
			toolStrip.Items.Add(new ToolStripSeparator());
			toolStrip.Items.Add(btnZoom);

			return toolStrip;
		}

		private static void ExportarReporteDirecto(Microsoft.Reporting.WinForms.ReportViewer viewer, string formato, string filtro, string nombreArchivoSugerido)
		{
			try
			{
				using (SaveFileDialog sfd = new SaveFileDialog())
				{
					sfd.Filter = filtro;
					sfd.FileName = nombreArchivoSugerido;
					if (sfd.ShowDialog() == DialogResult.OK)
					{
						// Espera: la librería exige las iniciales nativas exactas correctas
						// PDF, EXCELOPENXML (para xlsx), WORDOPENXML (para docx), IMAGE (para tiff), HTML4.0 etc
						byte[] bytes = viewer.LocalReport.Render(formato);
						File.WriteAllBytes(sfd.FileName, bytes);
						new Mensaje(TipoMensaje.Informacion, "El archivo fue exportado exitosamente.", null, null);
					}
				}
			}
			catch (Exception ex)
			{
				new Mensaje(TipoMensaje.Error, "Ocurrió un error al exportar el archivo:\n" + ex.Message, ex, null);
			}
		}

		public static DateTime getPrimerDiadelMes(DateTime dtDate)
		{
			DateTime dtFrom = dtDate.Date;

			dtFrom = dtFrom.AddDays(-(dtFrom.Day - 1));

			return dtFrom;
		}

		public static DateTime getPrimerDiadelMes(int iMonth)
		{

			DateTime dtFrom;
			DateTime dtTo = DateTime.Now;

			dtTo = new DateTime(dtTo.Year, iMonth, 1);

			dtFrom = dtTo.Date;

			dtFrom = dtFrom.AddDays(-(dtFrom.Day - 1));

			return dtFrom;
		}

		public static DateTime getUltimoDiadelMes(DateTime dtDate)
		{
			DateTime dtTo = dtDate.Date;

			dtTo = dtTo.AddMonths(1);
			dtTo = dtTo.AddDays(-(dtTo.Day));
			return dtTo;
		}

		public static DateTime getUltimoDiadelMes(int iMonth)
		{

			DateTime dtFrom;
			DateTime dtTo = DateTime.Now;

			dtTo = new DateTime(dtTo.Year, iMonth, 1);
			dtFrom = dtTo.Date;

			dtFrom = dtFrom.AddMonths(1);
			dtFrom = dtFrom.AddDays(-dtFrom.Day);

			return dtFrom;
		}

		public static DateTime getPrimerDiaSemana(DateTime fecha)
		{
			// Obtenemos el número de semana (ISO 8601, de 1 a 52/53).
			int numeroSemana = getNumeroSemanaIso8601(fecha);

			// Obtenemos el año al que pertenece esa semana.
			int anio = getAnioIso8601(fecha);

			// Calculamos el lunes a partir del año y la semana.
			return getPrimerDiaSemana(anio, numeroSemana);
		}

		public static DateTime getPrimerDiaSemana(int anio, int semana)
		{
			// El 4 de enero siempre está en la primera semana ISO 8601 del año.
			DateTime jan4 = new DateTime(anio, 1, 4);

			// Mover a la semana deseada
			DateTime targetDate = jan4.AddDays((semana - 1) * 7);

			// Calcular el lunes (inicio de semana)
			int diasHastaLunes = ((int)targetDate.DayOfWeek + 6) % 7;

			return targetDate.AddDays(-diasHastaLunes);
		}

		public static DateTime getUltimoDiaSemana(DateTime fecha)
		{
			// Obtenemos el lunes de esa semana y le sumamos 6 días (domingo).
			return getPrimerDiaSemana(fecha).AddDays(6);
		}

		public static DateTime getUltimoDiaSemana(int anio, int semana)
		{
			// Obtenemos el lunes de esa semana y le sumamos 6 días (domingo).
			return getPrimerDiaSemana(anio, semana).AddDays(6);
		}

		public static TimeSpan diferenciaFechas(DateTime fechaDesde, DateTime fechaHasta)
		{

			return fechaHasta - fechaDesde;

		}

		/* Num semana ISO 8601 */
		public static int getNumeroSemanaIso8601(DateTime time)
		{
			// Seed the date value.
			// Evaluate the day of the week of the seeded date.
			// Using the day of the week from above information, adjust
			// the date if we are before the ISO8601 day of the week threshold.
			DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
			if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
			{
				time = time.AddDays(3);
			}

			// Return the week of our adjusted day
			return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(
				time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
		}

		public static int getAnioIso8601(DateTime time)
		{
			// El año ISO 8601 es el del jueves de la misma semana (lunes a domingo).
			DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
			time = time.AddDays(3 - ((int)day + 6) % 7);

			return time.Year;
		}

		private static string separador = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
	}
}
