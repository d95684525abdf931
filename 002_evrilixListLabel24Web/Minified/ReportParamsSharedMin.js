/* placeholder: the viewer's client script is not part of this project */
