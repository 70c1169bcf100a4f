/*
 * Draws the information overlay shown while docked: a description box, up to six item detail lines
 * with status icons, eight player statistics and gamepad prompts for details, help and buy/sell.
 * Init measures the statistic labels and builds every panel once. Each Render then reads the
 * docked scene's current menu selection and item, queues text and switches which prompt and icon
 * panels are active. Nothing is drawn while the map, in-game menu or gamble scene is open. The
 * static instance is set in Init and cleared in Deinit.
 */
using MyFramework;
using static MyFramework.Gui;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceShooter
{
  internal class DockedStats : TextScene
  {
    /// <summary>
    /// Pairs a statistic label with its measured text width, so the label can be right-aligned
    /// against its value.
    /// </summary>
    private class Stat
    {
      public float size = 0f;
      public string name = string.Empty;

      public Stat(string text)
      {
        name = text;
        size = Text.instance.getDimensions(text).X;
      }
    }

    /// <summary>
    /// Null whenever no docked overlay has been initialised or after Deinit.
    /// </summary>
    public static DockedStats instance = null;

    /// <summary>
    /// statsPanels and stats share indices 0 to 7, and renderPlayerStats walks both in the order
    /// the labels are created in Init; detailPanels and checkPanels likewise pair up per detail
    /// slot.
    /// </summary>
    private Panel[] statsPanels = new Panel[8];
    private Panel[] detailPanels = new Panel[6];
    private Panel[] checkPanels = new Panel[6];
    private List<GenericDockItem.Detail> details = new List<GenericDockItem.Detail>(6);
    private Stat[] stats = new Stat[8];
    private Panel descPanel = null;
    Panel buyPanel = null;
    Panel detailsPanel = null;
    Panel helpPanel = null;
    protected Gui gui = new Gui();
    
    public override void Init(GraphicsDevice device)
    {
      int index = 0;

      stats[index++] = new Stat("Cash: ");
      string specialItem = Universe.instance.getCurrentSpecialItem();
      // The label is the universe's current special item name followed by "s".
      stats[index++] = new Stat(specialItem + "s: ");
      stats[index++] = new Stat("Cargo: ");
      stats[index++] = new Stat("Passengers: ");
      stats[index++] = new Stat("Trader Cred: ");
      stats[index++] = new Stat("Combat Cred: ");
      stats[index++] = new Stat("Dragons Killed: ");
      stats[index++] = new Stat("Trader Tokens: ");

      gui.Init(device);
      createMenusAndPanels();

      instance = this;
      base.Init(device);
    }

    public override void Deinit()
    {
      base.Deinit();
      gui.Deinit();

      instance = null;
    }

    private void createMenusAndPanels()
    {
      // Clears earlier panels so a repeat call does not stack duplicates.
      gui.RemoveAllPanels();

      descPanel = new Panel();
      descPanel.size.X = 0.9f;
      descPanel.size.Y = 0.25f;
      descPanel.position.X = 0.05f;
      descPanel.position.Y = 0.7f;
      descPanel.texture = "invpanel";
      descPanel.color = new Microsoft.Xna.Framework.Color(PersistentData.instance.UIColor, 180);

      gui.AddPanel(descPanel);

      // Add all the buying info
      float leftOffset = 0.9f;

      // Three prompt icons sit stacked at y 0.76, 0.82 and 0.88 near the right edge; they start
      // hidden and Render shows each only when its action applies.
      detailsPanel = new Panel();
      detailsPanel.size = Device.instance.GetSquareSize(0.05f);
      detailsPanel.position.X = leftOffset;
      detailsPanel.position.Y = 0.76f;
      detailsPanel.texture = "gamepad/button_x";
      detailsPanel.active = false;

      gui.AddPanel(detailsPanel);

      buyPanel = new Panel();
      buyPanel.size = Device.instance.GetSquareSize(0.05f);
      buyPanel.position.X = leftOffset;
      buyPanel.position.Y = 0.82f;
      buyPanel.texture = "gamepad/button_a";
      buyPanel.active = false;

      gui.AddPanel(buyPanel);

      helpPanel = new Panel();
      helpPanel.size = Device.instance.GetSquareSize(0.05f);
      helpPanel.position.X = leftOffset;
      helpPanel.position.Y = 0.88f;
      helpPanel.texture = "gamepad/button_y";
      helpPanel.active = false;

      gui.AddPanel(helpPanel);
      
      float textPanelWidth = 0.23f;
      float textPanelHeight = 0.06f;
      float rightDetailedX = 0.37f;
      float initialDetailedY = 0.76f;

      float detailedY = initialDetailedY;

      // Six detail slots in two columns of three: after slot 2, y returns to 0.76 and x moves one
      // panel width right, so slots land at x 0.37 with y 0.76, 0.82 and 0.88, then at x 0.60 with
      // the same three y values.
      for (int i = 0; i < 6; i++)
      {
        Panel p = new Panel();

        p.active = true;
        p.position = new Vector2(rightDetailedX, detailedY);
        p.size = new Vector2(textPanelWidth, textPanelHeight); 
        p.texture = "textbackground";

        detailPanels[i] = p;
        gui.AddPanel(p);

        // The icon is 70% of the row height and inset by 0.015 from the slot's corner; it stays
        // hidden until Render assigns a detail to the slot.
        float iconSize = textPanelHeight * 0.7f;

        p = new Panel();

        p.size = Device.instance.GetSquareSize(iconSize);
        p.position = new Vector2(rightDetailedX + 0.015f, detailedY + 0.015f); 
        p.texture = "ui/check";
        p.active = false;

        checkPanels[i] = p;
        gui.AddPanel(p);

        if (i == 2)
        {
          detailedY = initialDetailedY;
          rightDetailedX += textPanelWidth;
        }
        else
          detailedY += textPanelHeight;
      }

      float statsPanelWidth = 0.16f;
      float statsPanelHeight = 0.055f;
      float leftStatsX = 0.05f;
      float initialStatsY = 0.72f;
      float statsY = initialStatsY;

      // Eight stat panels in two columns of four, at x 0.05 and 0.21, with y starting at 0.72 and
      // stepping by 0.055.
      for (int i = 0; i < 8; i++)
      {
        Panel p = new Panel();

        p.active = true;
        p.position = new Vector2(leftStatsX, statsY);
        p.size = new Vector2(statsPanelWidth, statsPanelHeight);
        p.texture = "textbackground";
        p.color = PersistentData.instance.UIColor;
        statsPanels[i] = p;
        gui.AddPanel(p);
        
        if (i == 3)
        {
          statsY = initialStatsY;
          leftStatsX += statsPanelWidth;
        }
        else
          statsY += statsPanelHeight;
      }
    }
    
    private void renderPlayerStats()
    {
      // Value anchor inside each stat panel, 76% across and 24% down; for a 0.16-wide panel that
      // is 0.1216 right of its left edge.
      float leftStatSize = statsPanels[0].size.X * 0.76f;
      float topStatSize = statsPanels[0].size.Y * 0.24f;
      int i = 0;

      // Money
      Vector2 position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      // The label ends at the anchor, shifted left by its measured width after conversion to
      // screen coordinates, and the value starts there.
      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      SceneText.AddText(PersistentData.instance.Money.ToString(), position, Color.White);

      i++;

      // Special Items
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      // Shown as owned over total, where total is owned plus still available.
      int noPurchased = PersistentData.instance.SpecialItems.Purchased.Count;
      int noAvailable = noPurchased + PersistentData.instance.SpecialItems.Available.Count;

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.Gold);
      SceneText.AddText(noPurchased.ToString() + "/" + noAvailable, position, Color.White);

      i++;

      // Cargo
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      SceneText.AddText(PersistentData.instance.Hold.UsedSlots(Types.EHoldType.ECargo).ToString() + "/" + PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.ECargo), position, Color.White);

      i++;

      // Passengers
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      SceneText.AddText(PersistentData.instance.Hold.UsedSlots(Types.EHoldType.EPassengers).ToString() + "/" + PersistentData.instance.Hold.AvailableSlots(Types.EHoldType.EPassengers), position, Color.White);

      i++;

      // Trader Cred
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      SceneText.AddText(PersistentData.instance.TraderCredibility.ToString(), position, Color.White);

      i++;

      // Combat Cred
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      SceneText.AddText(PersistentData.instance.CombatCredibility.ToString(), position, Color.White);

      i++;

      // Dragons Killed
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      // Kills are shown against a fixed total of 6.
      SceneText.AddText(PersistentData.instance.GetNumDragonsKilled().ToString() + "/" + 6, position, Color.White);
      i++;

      // Trader Tokens
      position = statsPanels[i].position;

      position.X += leftStatSize;
      position.Y += topStatSize;

      position = Device.instance.ConvertToScreenCoords(position);

      SceneText.AddText(stats[i].name, position - new Vector2(stats[i].size,0), Color.White);
      SceneText.AddText(PersistentData.instance.TraderTokens.ToString(), position, Color.White);
    }

    public override void Render(GraphicsDevice device)
    {
      // Any of these being open suppresses the whole overlay, including the base text pass.
      if (MapScene.activeMapScene != null)
        return;

      if (InGameMenu.InGameMenuActive)
        return;

      if (GambleScene.Open)
        return;

      gui.Render(device);

      string generalDesc = string.Empty;
      // Details are rebuilt every frame from the current item, so no stale entries carry over.
      details.Clear();

      if (DockedScene.instance.currentItem != null)
      {
        // With main menu entry 1 and its submenu entry 1 selected, the item's label replaces its
        // description.
        if (DockedScene.instance.MainMenu.CurrentIndex == 1 && DockedScene.instance.MainMenu.Items[1].menu.CurrentIndex == 1)
          generalDesc = DockedScene.instance.currentItem.label;
        else
          generalDesc = DockedScene.instance.currentItem.Description;

        DockedScene.instance.currentItem.GetDetails(details);
      }
      else
      {
        // With no item highlighted, the description follows the main menu position; any other
        // index leaves it empty.
        switch (DockedScene.instance.MainMenu.CurrentIndex)
        {
          case 0: generalDesc = "Buy local tasks for extra cash."; break;
          case 1: generalDesc = "Buy and sell equipment for your ship."; break;
          case 2: generalDesc = "Buy and sell goods to trade with other systems."; break;
          case 3: generalDesc = "Find useful information from the locals."; break;
          case 4: generalDesc = "Eject from this dock."; break;
        }
      }
      
      Vector2 position = Vector2.Zero;

      if (generalDesc != null)
      {
        position = descPanel.position;

        Vector2 dimensions = Text.instance.getDimensions(generalDesc);

        // Centres the text on a point 60% across the panel: 0.05 + 0.9 * 0.6 = 0.59 of the
        // viewport width, minus half the text width.
        position.X += descPanel.size.X * 0.6f;
        position.X *= device.Viewport.Width;
        position.Y *= device.Viewport.Height;

        position.X -= dimensions.X * 0.5f;
        position.Y += dimensions.Y * 0.4f;

        SceneText.AddText(generalDesc, position, Color.White);
      }

      int index = 0;

      foreach (var v in details)
      {
        // Each detail takes the next slot; the icon value picks the check, cross or info texture,
        // and any other value hides the icon.
        checkPanels[index].active = true;

        if (v.icon == GenericDockItem.Detail.EIcon.ESuccess)
          checkPanels[index].texture = "ui/check";
        else if (v.icon == GenericDockItem.Detail.EIcon.EFailure)
          checkPanels[index].texture = "ui/cross";
        else if (v.icon == GenericDockItem.Detail.EIcon.EInfo)
          checkPanels[index].texture = "ui/info";
        else
          checkPanels[index].active = false;

        position = detailPanels[index].position;

        position.X += 0.055f;
        position.Y += 0.0125f;

        position.X *= device.Viewport.Width;
        position.Y *= device.Viewport.Height;

        SceneText.AddText(v.name, position, Color.White);

        index++;
      }

      // Hides icons of slots left unused this frame, since a previous item may have filled them.
      for (; index < 6; index++)
        checkPanels[index].active = false;

      renderPlayerStats();

      // EMaxHelpStrings serves as the "none" value: any other help type shows the Help prompt,
      // whose label is right-aligned 0.01 left of the button icon.
      if (DockedScene.instance.currentHelpMessage != Help.EType.EMaxHelpStrings)
      {
        string helpText = "Help:";

        Vector2 helpDimensions = Text.instance.getDimensions(helpText);
        Vector2 helpPosition = helpPanel.position;

        helpPosition.X -= 0.01f;
        helpPosition.Y += 0.004f;
        helpPosition.X *= device.Viewport.Width;
        helpPosition.Y *= device.Viewport.Height;
        helpPosition.X -= helpDimensions.X;

        SceneText.AddText(helpText, helpPosition, Color.White);

        helpPanel.active = true;
      }
      else
        helpPanel.active = false;

      if (DockedScene.instance.currentDetailsMessage != Help.EType.EMaxHelpStrings)
      {
        string helpText = "Details:";

        Vector2 helpDimensions = Text.instance.getDimensions(helpText);
        Vector2 helpPosition = detailsPanel.position;

        helpPosition.X -= 0.01f;
        helpPosition.Y += 0.004f;
        helpPosition.X *= device.Viewport.Width;
        helpPosition.Y *= device.Viewport.Height;
        helpPosition.X -= helpDimensions.X;

        SceneText.AddText(helpText, helpPosition, Color.White);

        detailsPanel.active = true;
      }
      else
        detailsPanel.active = false;

      if (DockedScene.instance.currentItem != null)
      {
        string text = null;

        // Main menu entry 0 with submenu entry 1 turns the prompt into Cancel; otherwise sellable
        // items show Sell and the rest show Buy.
        if (DockedScene.instance.MainMenu.CurrentIndex == 0 &&
            DockedScene.instance.MainMenu.Items[0].menu.CurrentIndex == 1)
          text = "Cancel:";
        else if (DockedScene.instance.currentItem.sellable())
          text = "Sell:";
        else
          text = "Buy:";

        Vector2 textDimension = Text.instance.getDimensions(text);
        Vector2 textPosition = buyPanel.position;

        textPosition.X -= 0.01f;
        textPosition.Y += 0.004f;
        textPosition.X *= device.Viewport.Width;
        textPosition.Y *= device.Viewport.Height;
        textPosition.X -= textDimension.X;

        SceneText.AddText(text, textPosition, Color.White);

        buyPanel.active = true;
      }
      else
        buyPanel.active = false;

      // Called last so TextScene draws all text queued above during this frame.
      base.Render(device);
    }
  }
}
