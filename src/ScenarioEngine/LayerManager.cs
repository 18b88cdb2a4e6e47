/*
 * Keeps a registry of scene layers, keyed by name, under a root layer found as a child of the
 * ScenarioEngine object, and tracks which text, name, line cursor and page cursor layers are
 * current. Initalize must run first: it clears the root, builds every layer listed in
 * Setting.layer by its type, places it by the configured group, depth and position, and registers
 * it. The static lookups, CreateFrontLayer and RemoveLayer all read and change that same
 * dictionary. Layers made later through CreateLayer or CreateFrontLayer join it too, while
 * CreateContinuousTextLayer by itself does not register the layer it returns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ScenarioEngine
{
	/// <summary>
	/// LayerManager.
	/// </summary>
	public class LayerManager : Singleton<LayerManager>
	{
		/// <summary>
		/// Z gap between the current front-most layer and a layer made by CreateFrontLayer; a
		/// smaller z counts as further forward here.
		/// </summary>
		private const float DEFAULT_LAYER_Z_DIFFERENCT = 10.0f;
		/// <summary>
		/// Name of the direct child of the ScenarioEngine transform whose Layer component becomes
		/// the root.
		/// </summary>
		private const string ROOT_LAYER_NAME = "RootLayer";

		/// <summary>
		/// Parent of every layer this class builds; assigned in _Initialize, so it is unset until
		/// Initalize has run.
		/// </summary>
		private Layer rootLayer;
		private TextLayer textLayer;	// current text layer(interface)
		/// <summary>
		/// Current name layer, set only through SetCurrentNameLayer; _Initialize does not reset it.
		/// </summary>
		private TextLayer nameLayer;
		/// <summary>
		/// Set to the first LineCursor layer that _Initialize builds, but only while still null,
		/// and _Initialize never clears it, so a later initialisation keeps the earlier value.
		/// </summary>
		private CursorLayer lineCursorLayer;
		private CursorLayer pageCursorLayer;

		// can not save follow members
		private System.Collections.Generic.Dictionary<string, Layer> layers;
		/// <summary>
		/// Source of GetRandomLayerName; names come out as consecutive numbers starting at "1".
		/// </summary>
		private int counter = 0;

		#region STATIC METHOD
		/// <summary>
		/// root layer.
		/// </summary>
		/// <returns>
		/// The layer.
		/// </returns>
		public static Layer GetRootLayer()
		{
			return instance.rootLayer;
		}

		/// <summary>
		/// Gets the layer.
		/// </summary>
		/// <returns>
		/// The layer.
		/// </returns>
		/// <param name='layerName'>
		/// Layer name.
		/// </param>
		public static Type GetLayer<Type>(string layerName) where Type : Layer
		{
			// Returns null both for an unknown name and for a layer whose real type is not Type,
			// because the cast uses as.
			if (instance.layers.ContainsKey(layerName))
			{
				return instance.layers[layerName] as Type;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the layers in group.
		/// </summary>
		/// <returns>
		/// The layers in group.
		/// </returns>
		/// <param name="layer">Layer.</param>
		public static List<Layer> GetLayersInGroup(Layer layer)
		{
			// A null layer yields an empty list instead of a group lookup.
			if (layer == null)
			{
				return new List<Layer>();
			}
			return GetLayersInGroup(layer.Group);
		}

		/// <summary>
		/// Gets the layers in group.
		/// </summary>
		/// <returns>
		/// The layers in group.
		/// </returns>
		/// <param name="groupName">Group name.</param>
		public static List<Layer> GetLayersInGroup(string groupName)
		{
			var layers = new List<Layer>();
			// Before Initalize the dictionary can be null; an empty list comes back in that case.
			if (instance.layers == null || instance.layers.Count == 0) 
			{
				return layers;
			}
			foreach (var layerPair in instance.layers) 
			{
				if(layerPair.Value == null) continue;
				// Matching calls Equals on the layer's group string, so it is exact and
				// case-sensitive.
				if (layerPair.Value.Group.Equals(groupName))
				{
					layers.Add(layerPair.Value);
				}
			}
			return layers;
		}

		/// <summary>
		/// Gets the front z.
		/// </summary>
		/// <returns>
		/// The front z.
		/// </returns>
		public static float GetFrontZ()
		{
			// Starts at 0 and keeps the smallest z, so the result is never above 0; for layers at
			// z 0, -10 and -20 it returns -20, and with no layers it returns 0.
			float z = 0.0f;
			foreach(KeyValuePair<string, Layer> layer in instance.layers)
			{
				if(z > layer.Value.z) 
				{
					z = layer.Value.z;
				}
			}
			return z;
		}
		
		/// <summary>
		/// Gets the name of the random layer.
		/// </summary>
		/// <returns>
		/// The random layer name.
		/// </returns>
		public static string GetRandomLayerName()
		{
			// Pre-increment, so the first name handed out is "1", the next "2".
			instance.counter++;
			return instance.counter.ToString();
		}
		
		/// <summary>
		/// Builds a plain layer, sets z to GetFrontZ minus 10 and names it with the next counter
		/// value before registering it; with the front z at -20 the new layer gets -30. GetFrontZ
		/// ignores the new layer because it is not yet in the dictionary.
		/// </summary>
		public static Layer CreateFrontLayer()
		{
			var layer = _CreateLayer();	// only background
			instance.rootLayer.AddChild(layer);	// root is new background first parent.
			// font position
			layer.z = GetFrontZ() - DEFAULT_LAYER_Z_DIFFERENCT;
			layer.name = GetRandomLayerName();
			instance.rootLayer.AddChild(layer);	// now new background parent is root.
			// Dictionary.Add throws if a layer with this name already exists, for instance a
			// config layer named "1".
			instance.layers.Add(layer.name, layer);
			return layer;
		}
		
		/// <summary>
		/// Removes the layer.
		/// </summary>
		/// <returns>
		/// True if the layer was removed.
		/// </returns>
		/// <param name='layer'>
		/// Layer to remove.
		/// </param>
		public static bool RemoveLayer(Layer layer)
		{
			if (layer == null) 
			{
				return false;
			}
			// ContainsValue rejects layers not in the registry before the loop looks up the key
			// for the same layer.
			if(!instance.layers.ContainsValue(layer))
			{
				return false;
			}

			foreach(KeyValuePair<string, Layer> pair in instance.layers)
			{
				if(pair.Value == layer)
				{
					// The method returns straight after Remove, so the dictionary is not
					// enumerated again after it changes.
					instance.layers.Remove(pair.Key);
					instance.rootLayer.RemoveChild(layer);
					layer = null;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the continuous text layer.
		/// </summary>
		/// <returns>
		/// The continuous text layer.
		/// </returns>
		public static ContinuousTextLayer CreateContinuousTextLayer()
		{
			// Size defaults to Setting.width by Setting.height.
			int width = Setting.width;
			int height = Setting.height;
			return CreateContinuousTextLayer(width, height);
		}

		public static ContinuousTextLayer CreateContinuousTextLayer(int width, int height)
		{
			// The layer is neither parented to the root nor registered here; CreateLayer does both
			// when it uses this path.
			var layer = _CreateContinuousTextLayer();
			layer.Initialize(width, height);
			return layer;
		}

		/// <summary>
		/// Gets the type of the current text layer.
		/// </summary>
		/// <returns>
		/// The current text layer type.
		/// </returns>
		public static Type GetCurrentTextLayer<Type>() where Type :TextLayer
		{
			// Null when no text layer is current or the current one is not of the requested type.
			return instance.textLayer as Type;
		}
		
		/// <summary>
		/// Sets the current text layer.
		/// </summary>
		/// <param name='layer'>
		/// Current text layer.
		/// </param>
		public static void SetCurrentTextLayer(TextLayer layer)
		{
			instance.textLayer = layer;
		}
		
		/// <summary>
		/// Sets the current text layer.
		/// </summary>
		/// <param name='layerName'>
		/// Text layer name.
		/// </param>
		public static void SetCurrentTextLayer(string layerName)
		{
			// An unknown name or a non-text layer makes the current text layer null.
			instance.textLayer = GetLayer<TextLayer>(layerName);
		}

		public static Type GetCurrentNameLayer<Type>() where Type :TextLayer
		{
			return instance.nameLayer as Type;
		}

		public static void SetCurrentNameLayer(TextLayer layer)
		{
			instance.nameLayer = layer;
		}

		public static void SetCurrentNameLayer(string layerName)
		{
			// Same rule as for the text layer: unknown or non-text names leave the name layer
			// null.
			instance.nameLayer = GetLayer<TextLayer>(layerName);
		}

		/// <summary>
		/// Line cusor layer.
		/// </summary>
		/// <returns>
		/// The cusor layer.
		/// </returns>
		public static CursorLayer GetLineCusorLayer()
		{
			return instance.lineCursorLayer;
		}

		/// <summary>
		/// Counts LineCursor layers in dictionary enumeration order and returns the one at index; a
		/// negative or too-large index falls back to the default line cursor layer. With three such
		/// layers, index 1 gives the second one found.
		/// </summary>
		public static CursorLayer GetLineCursorLayer(int index)
		{
			int count = 0;
			CursorLayer cusorLayer = GetLineCusorLayer();
			foreach (var layer in instance.layers.Values) 
			{
				if(layer.GetLayerType() == Setting.LayerType.LineCursor) 
				{
					if(count == index) 
					{
						cusorLayer = layer as CursorLayer;
						break;
					}
					count++;
				}
			}
			return cusorLayer;
		}
		
		/// <summary>
		/// Page cusor layer.
		/// </summary>
		/// <returns>
		/// The cusor layer.
		/// </returns>
		public static CursorLayer GetPageCursorLayer()
		{
			return instance.pageCursorLayer;
		}

		/// <summary>
		/// Same lookup over PageCursor layers, falling back to the default page cursor layer.
		/// </summary>
		public static CursorLayer GetPageCursorLayer(int index)
		{
			int count = 0;
			CursorLayer cusorLayer = GetPageCursorLayer();
			foreach (var layer in instance.layers.Values) 
			{
				if(layer.GetLayerType() == Setting.LayerType.PageCursor) 
				{
					if(count == index) 
					{
						cusorLayer = layer as CursorLayer;
						break;
					}
					count++;
				}
			}
			return cusorLayer;
		}

		public static void DisableAllLayer()
		{
			SetAllLayerEnabled(false);
		}

		public static void EnableAllLayer()
		{
			SetAllLayerEnabled(true);
		}
		#endregion

		#region INSTANCE METHOD
		/// <summary>
		/// Initalize this instance.
		/// </summary>
		public static void Initalize()
		{
			// Must run before the other static methods, which all read the root and dictionary it
			// builds.
			instance._Initialize();
		}

		protected void _Initialize()
		{
			// Transform.Find with a plain name looks only at direct children of the ScenarioEngine
			// transform.
			this.rootLayer = Singleton<ScenarioEngine>.instance.transform.Find(ROOT_LAYER_NAME).gameObject.GetComponent<Layer>();
			if(this.rootLayer == null) 
			{
				Debugger.Exception("root layer not found!");
			}
			// Children left from an earlier run are removed before the dictionary is rebuilt from
			// config.
			rootLayer.RemoveAllChildren();
			this.layers = new Dictionary<string, Layer>();
			this.textLayer = null;

			// create all layers from config.
			var depthLayerList = Setting.layer;
			Layer newLayer = null;
			foreach (var layerConfig in depthLayerList)
			{
				// Each config entry picks what to build; Text, LineCursor and PageCursor entries
				// also become the current layer of their kind if none is set, so the first such
				// entry in config order wins.
				switch(layerConfig.type)
				{
					case Setting.LayerType.Normal:
						newLayer = _CreateLayer();
						break;
					case Setting.LayerType.Text:
					{
						var continuousTextLayer = _CreateContinuousTextLayer();
						continuousTextLayer.Initialize(layerConfig.width, layerConfig.height);
						if(this.textLayer == null)
						{
							this.textLayer = continuousTextLayer;
						}
						newLayer = continuousTextLayer;
						break;
					}
					case Setting.LayerType.Texture:
					{
						newLayer = _CreateLayer();
						// One UITexture with a top-left pivot and its own material; without an
						// image its size stays 0 until a texture is assigned.
						var widget = NGUITools.AddWidget<UITexture>(newLayer.gameObject);
						UITexture uiTexture = widget.GetComponent<UITexture>();
						uiTexture.pivot = UIWidget.Pivot.TopLeft;
						uiTexture.material = new Material(uiTexture.shader);
						
						if (!string.IsNullOrEmpty(layerConfig.image))
						{
							// The texture, pixel-perfect size and scaling are applied in the
							// callback handed to ResourceManager.LoadTextureQueue.
							SetInitialTexture(uiTexture, layerConfig.image);
						}	
						else
						{
							uiTexture.width = uiTexture.height = 0;
						}
						
						uiTexture.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
						break;
					}
					case Setting.LayerType.LineCursor:
					{
						var cursorLayer = _CreateCursorLayer();
						cursorLayer.prefabName = layerConfig.cursorPrefabName;
						if(this.lineCursorLayer == null)
						{
							this.lineCursorLayer = cursorLayer;
						}
						newLayer = cursorLayer;
						break;
					}
					case Setting.LayerType.PageCursor:
					{
						var cursorLayer = _CreateCursorLayer();
						cursorLayer.prefabName = layerConfig.cursorPrefabName;
						if(this.pageCursorLayer == null)
						{
							this.pageCursorLayer = cursorLayer;
						}
						newLayer = cursorLayer;
						break;
					}
					case Setting.LayerType.TextureList:
					{
						newLayer = _CreateLayer();
						// Five textures stacked in local z 0, -1, -2, -3 and -4, each starting at
						// size 0.
						for (int i = 0; i < 5; ++i)
						{
							var widget = NGUITools.AddWidget<UITexture>(newLayer.gameObject);
							UITexture uiTexture = widget.GetComponent<UITexture>();
							uiTexture.pivot = UIWidget.Pivot.TopLeft;
							uiTexture.material = new Material(uiTexture.shader);
							uiTexture.width = uiTexture.height = 0; // bug fix NGUI
							uiTexture.transform.localPosition = new Vector3(0.0f, 0.0f, -i);
						}
						break;
					}
					case Setting.LayerType.Combination:
					{
						newLayer = _CreateCombinationLayer();
						break;
					}
				}
				newLayer.SetGroup(layerConfig.group);
				// Depth takes the absolute config z, so -3 and 3 both give depth 3, while the z
				// position itself is then set to 0.
				newLayer.SetDepth(Mathf.Abs((int)layerConfig.z));
				newLayer.x = layerConfig.x;
				newLayer.y = layerConfig.y;
				newLayer.z = 0; // NGUI方式では0でOK
				// Inactive layers are still named, parented and registered.
				if (layerConfig.isActive == false)
				{
					newLayer.Deactivate();
				}
				newLayer.name = layerConfig.name;
				newLayer.SetLayerType(layerConfig.type);
				this.rootLayer.AddChild(newLayer);
				// A repeated config name makes Add throw and stops the rest of the build.
				this.layers.Add(newLayer.name, newLayer);
			}
			Debugger.Log("layers info is " + layers);
		}

		/// <summary>
		/// Assigns the loaded texture to uiTexture from the loader's callback, then resizes it to
		/// its pixels and applies ActorUtility scaling.
		/// </summary>
		private void SetInitialTexture(UITexture uiTexture, string path)
		{
			ResourceManager.LoadTextureQueue(path, delegate( Texture texture ){
					uiTexture.mainTexture = texture;
					uiTexture.MakePixelPerfect();
					ActorUtility.ScaleTexture(uiTexture);
					return;
			});
			return;
		}

		/// <summary>
		/// Creates the layer.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		public void CreateLayer(string name, Setting.LayerType type)
		{
			// Builds a layer of the given type at the origin with an empty group, parents it to
			// the root and registers it; unlike _Initialize it sets no current layer, cursor
			// prefab or depth.
			Layer newLayer = null;
			switch(type)
			{
				case Setting.LayerType.Normal:
					newLayer = _CreateLayer();
					break;
				case Setting.LayerType.Text:
					// Text layers made here get the Setting.width by Setting.height size.
					newLayer = CreateContinuousTextLayer();
					break;
				case Setting.LayerType.LineCursor:
				case Setting.LayerType.PageCursor:
					newLayer = _CreateCursorLayer();
					break;
				case Setting.LayerType.TextureList:
				{
					newLayer = _CreateLayer();
					for (int i = 0; i < 5; ++i)
					{
						var widget = NGUITools.AddWidget<UITexture>(newLayer.gameObject);
						UITexture uiTexture = widget.GetComponent<UITexture>();
						uiTexture.pivot = UIWidget.Pivot.TopLeft;
						uiTexture.material = new Material(uiTexture.shader);
						uiTexture.width = uiTexture.height = 0; // bug fix NGUI
						uiTexture.transform.localPosition = new Vector3(0.0f, 0.0f, -i);
					}
					break;
				}
				case Setting.LayerType.Texture:
				{
					newLayer = _CreateLayer();
					var widget = NGUITools.AddWidget<UITexture>(newLayer.gameObject);
					UITexture uiTexture = widget.GetComponent<UITexture>();
					uiTexture.pivot = UIWidget.Pivot.TopLeft;
					uiTexture.material = new Material(uiTexture.shader);
					uiTexture.width = uiTexture.height = 0; // bug fix NGUI
					uiTexture.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					break;
				}
				case Setting.LayerType.Combination:
				{
					newLayer = _CreateCombinationLayer();
					break;
				}
			}
			newLayer.vec3 = Vector3.zero;
			newLayer.name = name;
			newLayer.SetLayerType(type);
			newLayer.SetGroup(string.Empty);
			this.rootLayer.AddChild(newLayer);
			// Throws if a layer with this name is already registered.
			this.layers.Add(newLayer.name, newLayer);
			
		}
		#endregion
		
		#region PRIVATE METHOD
		/// <summary>
		/// Switches every MonoBehaviour on the root and below, layers and other scripts alike;
		/// GetComponentsInChildren without includeInactive skips inactive objects.
		/// </summary>
		private static void SetAllLayerEnabled(bool enabled)
		{
			var rootLayer = GetRootLayer();
			var behaviours = rootLayer.gameObject.GetComponentsInChildren<MonoBehaviour>();
			foreach(var behaviour in behaviours) 
			{
				behaviour.enabled = enabled;
			}
		}

		private static Layer _CreateLayer()
		{
			// Each helper passes a type-specific name to Layer.CreateLayer for the component it
			// builds.
			return Layer.CreateLayer<Layer>("Layer");
		}
		private static ContinuousTextLayer _CreateContinuousTextLayer()
		{
			return Layer.CreateLayer<ContinuousTextLayer>("ContinuousTextLayer");
		}
		private static CursorLayer _CreateCursorLayer()
		{
			return Layer.CreateLayer<CursorLayer>("CursorLayer");
		}
		private static CombinationLayer _CreateCombinationLayer()
		{
			return Layer.CreateLayer<CombinationLayer>("CombinationLayer");
		}
		#endregion
		
	}
}
